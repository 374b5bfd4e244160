/*
 * Draws and animates the line between a flag and one bound cop. Create builds two LineRenderers, a
 * thin one and a wide bloom one, each with its own copy of its material, and fills a 16-point
 * buffer. Flag.Update calls UpdateLink every frame. While the cop is in play, the lines are two
 * straight vertices from an anchor near the flag to a bone of the cop. When the cop dies or its
 * object is gone, the link calls Flag.Disconnect once, and the line snaps into a curled 16-point
 * chain that springs into shape over about three quarters of a second.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class FlagLink : ScriptableObject
{
	public Transform Base;

	public Transform Link;

	public bool Linked = true;

	private Vector3[] points;

	private Vector3[] point_ondisconnect;

	private Vector3[] point_discotarget;

	private GameObject obj;

	private LineRenderer line;

	private LineRenderer linebloom;

	private float flagflash;

	private Material linkmat;

	private Material linkmatbloom;

	public Flag myflag;

	private CuteCop myCop;

	/// <summary>
	/// -Vector3.up serves as a not-yet-set mark, so the first UpdateLink call caches the cop
	/// component.
	/// </summary>
	private Vector3 myCopPos = -Vector3.up;

	/// <summary>
	/// Number of points in the snapped chain; the straight line uses only the first and last
	/// entries.
	/// </summary>
	private int length = 16;

	/// <summary>
	/// Seconds to the next range check: the first comes after 1 s, then one every 3 s.
	/// </summary>
	private float AlarmCheckForDistance = 1f;

	/// <summary>
	/// Goes from 0 to 1 after the snap; at 1 the chain is no longer rewritten and keeps its last
	/// pose.
	/// </summary>
	private float SpringProgress;

	private AnimationCurve CurveContract;

	private bool linkedToBuilding;

	private Vector3 BuildingFacade;

	private Vector3 BuildingSide;

	private float Pos;

	private Transform BoneAttach;

	/// <summary>
	/// VisualLinked says whether the straight line is shown; WasVisualLinked lets the snap setup
	/// run just once.
	/// </summary>
	internal bool VisualLinked = true;

	internal bool WasVisualLinked = true;

	public void Create(Transform debut, Transform fin, Material matlink, Material matlinkbloom, Flag connectedflag, bool BuildingFlag)
	{
		this.linkedToBuilding = BuildingFlag;
		this.myflag = connectedflag;
		this.Base = debut;
		this.Link = fin;
		this.points = new Vector3[this.length];
		this.point_ondisconnect = new Vector3[this.length];
		this.point_discotarget = new Vector3[this.length];
		// The line ends on the first child of the linked object's first child, not on its root.
		this.BoneAttach = this.Link.GetChild(0).GetChild(0);
		for (int i = 0; i < this.length; i++)
		{
			float t = (float)i / (float)(this.length - 1);
			this.points[i] = Vector3.Lerp(debut.position, fin.position, t);
		}
		this.CurveContract = ManagerGame.instance.FlagLinkContractCurve;
		this.obj = new GameObject();
		this.line = this.obj.AddComponent<LineRenderer>();
		this.line.shadowCastingMode = ShadowCastingMode.Off;
		this.line.SetWidth(0.15f, 0.15f);
		this.line.SetVertexCount(2);
		// Each link gets its own material copies, so one link can flash and change colour without
		// touching the others.
		this.linkmat = (Object.Instantiate(matlink) as Material);
		this.line.material = this.linkmat;
		this.line.receiveShadows = false;
		this.obj.transform.parent = PlayerController.instance.transform;
		// The field is reused, so it ends up holding only the bloom object.
		this.obj = new GameObject();
		this.linebloom = this.obj.AddComponent<LineRenderer>();
		this.linebloom.shadowCastingMode = ShadowCastingMode.Off;
		this.linebloom.SetWidth(0.85f, 0.85f);
		this.linebloom.SetVertexCount(2);
		this.linkmatbloom = (Object.Instantiate(matlinkbloom) as Material);
		this.linebloom.material = this.linkmatbloom;
		this.linebloom.receiveShadows = false;
		this.obj.transform.parent = PlayerController.instance.transform;
		this.linkmat.SetFloat("_Light", 0.5f);
	}

	public void UpdateLink()
	{
		if (this.flagflash > 0f)
		{
			// The flash fades by one unit per second into the _Light value.
			this.flagflash = Mathf.Max(0f, this.flagflash - Time.deltaTime / 1f);
			this.linkmat.SetFloat("_Light", this.flagflash);
		}
		if (this.myCopPos == -Vector3.up)
		{
			this.myCopPos = this.Link.position;
			this.myCop = this.Link.GetComponent<CuteCop>();
		}
		else if (this.Link != null)
		{
			this.myCopPos = this.Link.position;
		}
		// Linked is cleared on the first break, so Disconnect is called at most once per link.
		if (this.Linked)
		{
			if (this.Link == null)
			{
				this.myflag.Disconnect();
				this.VisualLinked = false;
				this.Linked = false;
			}
			else if (!this.myCop.alive)
			{
				this.myflag.Disconnect();
				this.VisualLinked = false;
				this.Linked = false;
			}
			else
			{
				// A cop more than 30 units from the anchor snaps the line visually, but Linked
				// stays true, so the flag is not told until the cop dies or is removed.
				this.AlarmCheckForDistance = Mathf.Max(0f, this.AlarmCheckForDistance - Time.deltaTime);
				if (this.AlarmCheckForDistance == 0f)
				{
					this.AlarmCheckForDistance = 3f;
					if (Vector3.Distance(this.Base.position, this.myCop.transform.position) > 30f)
					{
						this.VisualLinked = false;
					}
				}
			}
			// Snap setup: straightens the 16 points between the old ends, flashes, dims the
			// colour, hides the bloom line and bursts particles at the cop end.
			if (!this.VisualLinked && this.WasVisualLinked)
			{
				this.VisualLinked = false;
				this.WasVisualLinked = false;
				this.line.SetVertexCount(this.length);
				this.linebloom.SetVertexCount(this.length);
				for (int i = 0; i < this.length; i++)
				{
					float t = (float)i / (float)(this.length - 1);
					this.points[i] = Vector3.Lerp(this.points[0], this.points[this.length - 1], t);
					this.line.SetPosition(i, this.points[i]);
					this.linebloom.SetPosition(i, this.points[i]);
				}
				this.flagflash = 1f;
				this.linkmat.SetColor("_Color2", Color.Lerp(Color.black, new Color(1f, 0.196078435f, 0.196078435f), 0.3f));
				this.linkmat.SetFloat("_Light", this.flagflash);
				this.linebloom.enabled = false;
				Particle.manager.RadialLines.PlayOneShot(this.points[this.points.Length - 1]);
				// The start direction points from the cop end back toward the anchor on the ground
				// plane, turned by up to 20 degrees either way.
				Vector3 vector = this.points[this.length - 1] - this.Base.position;
				vector = Quaternion.Euler(Vector3.up * Random.Range(-20f, 20f)) * -new Vector3(vector.x, 0f, vector.z).normalized;
				float num = Random.Range(-20f, 20f);
				// Target chain: starts 0.2 above the anchor end and adds 0.4 per point, about 6
				// units in all, turning 2·num degrees each step while num wanders by up to 10
				// within ±30.
				for (int j = 0; j < this.length; j++)
				{
					this.point_ondisconnect[j] = this.points[j];
					if (j == 0)
					{
						this.point_discotarget[j] = this.points[0] + Vector3.up * 0.2f;
					}
					else
					{
						this.point_discotarget[j] = this.point_discotarget[j - 1] + vector * 0.4f;
					}
					vector = Quaternion.Euler(Vector3.up * num * 2f) * vector;
					num += Random.Range(-10f, 10f);
					num = Mathf.Clamp(num, -30f, 30f);
				}
			}
		}
		if (!this.VisualLinked)
		{
			if (this.SpringProgress < 1f)
			{
				// Advances 1.3 per second, so the spring lasts about 0.77 s.
				this.SpringProgress = Mathf.Min(1f, this.SpringProgress + Time.deltaTime * 1.3f);
				for (int k = 0; k < this.length; k++)
				{
					float num2 = (float)k / (float)(this.length - 1);
					// The curve input is p at the cop end and 2p - 1 at the anchor end, so the
					// anchor end starts late: at p = 0.5 it reads 0 while the cop end reads 0.5.
					// LerpUnclamped lets the curve overshoot.
					this.points[k] = Vector3.LerpUnclamped(this.point_ondisconnect[k], this.point_discotarget[k], this.CurveContract.Evaluate(this.SpringProgress - (1f - num2) * (1f - this.SpringProgress)));
				}
			}
		}
		else
		{
			Vector3 normalized = this.Link.position - this.Base.position;
			normalized = new Vector3(normalized.x, 0f, normalized.z).normalized;
			// Ground flags push the anchor 1.6 units toward the cop on the horizontal plane.
			Vector3 b = this.Base.position + ((!this.linkedToBuilding) ? (normalized * 1.6f) : Vector3.zero);
			if (this.linkedToBuilding)
			{
				// Building flags move the anchor along the building's up and right axes, capped at
				// 1.6 and 2.5 units.
				Vector3 direction = this.Base.up;
				Vector3 direction2 = this.Base.right;
				Vector3 b2 = Vector3.Project(normalized * 5f, direction);
				Vector3 b3 = Vector3.Project(normalized * 5f, direction2);
				b = this.Base.position + Vector3.ClampMagnitude(b2, 1.6f) + Vector3.ClampMagnitude(b3, 2.5f);
			}
			Vector3 position = this.BoneAttach.position;
			this.points[0] = b;
			this.points[this.length - 1] = position;
			this.line.SetPosition(0, this.points[0]);
			this.line.SetPosition(1, this.points[this.length - 1]);
			this.linebloom.SetPosition(0, this.points[0]);
			this.linebloom.SetPosition(1, this.points[this.length - 1]);
		}
		// Writes the whole chain to the lines only while the spring runs; from the snap on, both
		// lines have 16 vertices.
		if (!this.VisualLinked && this.SpringProgress < 1f)
		{
			for (int l = 0; l < this.length; l++)
			{
				this.line.SetPosition(l, this.points[l]);
				this.linebloom.SetPosition(l, this.points[l]);
			}
		}
	}
}
