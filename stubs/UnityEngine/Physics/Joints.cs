// Part of the plain stand-in of the Unity engine: joints, components that keep their settings (no solver pulls the bodies).
namespace UnityEngine
{
    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 connectedAnchor { get; set; }
    }

    public class FixedJoint : Joint { }

    public class SpringJoint : Joint
    {
        public float spring { get; set; } = 10f;
    }
}
