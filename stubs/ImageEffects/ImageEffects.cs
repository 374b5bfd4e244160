// Plain stand-ins of the camera image effects (renderer parts: nothing is drawn); components keeping the values the game sets.
using UnityEngine;

public class Bloom : MonoBehaviour
{
    public float bloomIntensity = 0.5f;
}

public class Blur : MonoBehaviour
{
    public float blurSize = 3f;
}

public class TiltShiftHdr : MonoBehaviour
{
    public float maxBlurSize = 5f;
}

public class ColorCorrectionCurves : MonoBehaviour
{
    public float saturation = 1f;
}

public class GrayscaleEffect : MonoBehaviour
{
    public float rampOffset;
}

public class SSAOEffect : MonoBehaviour
{
    public float m_OcclusionIntensity = 1.5f;
}

public class AntialiasingAsPostEffect : MonoBehaviour
{
}

public class SESSAO : MonoBehaviour
{
}
