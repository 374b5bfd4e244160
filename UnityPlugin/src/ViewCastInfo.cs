/*
 * Dissolves a renderer out and back in using a copy of its material with the dissolve shader, and
 * lists its transform in AnarCam.instance.prevhiddentrees while it is hidden. When a CuteRioter
 * enters its trigger, it plays leaf particles and a sound, then waits one second before it can do
 * so again.
 */
using UnityEngine;
using System.Collections;

public class ViewCastInfo : MonoBehaviour {

	public Renderer myRender;
    internal bool canbehidden = true;
	private bool hidden = false;
    private bool canbeshaken = true;
	private float visibility = 1;
	private Material dissolvemat;
	private Material baseMat;

    private ParticleSystem leafs;
    internal AudioSource treesound;

	public void Hide(){
		// Hide only starts from fully visible, and Reveal only from fully hidden, so a new fade
		// never begins while one is running.
		if(hidden==false && visibility==1 && canbehidden){
            AnarCam.instance.prevhiddentrees.Add(transform);
			hidden = true;
			if(myRender!=null){
                // The original material is captured only once, so repeated hides restore it rather
                // than an earlier dissolve copy.
                if(baseMat == null){
				    baseMat = myRender.material;
                }

				dissolvemat = Instantiate(myRender.material);
				dissolvemat.shader = AnarCam.instance.DissolveShader;
				dissolvemat.SetTexture("_HalfTone", AnarCam.instance.HalfTone);

				myRender.material = dissolvemat;
				StartCoroutine(Fade());
			}
		}
	}

	public void Reveal(){
		if(hidden==true && visibility==0){
			hidden = false;
			StartCoroutine(Fade());
		}
	}

	IEnumerator Fade(){
		bool update = true;
		while(update){
			if(hidden==true){
				if(visibility>0){
					// Unscaled time at 3.5 per second makes each fade take about 0.29 seconds,
					// even while the game is paused. _Dissolve is 1 - visibility, so after 0.1 s
					// visibility is 0.65 and dissolve is 0.35.
					visibility = Mathf.Max(0, visibility - Time.unscaledDeltaTime*3.5f);
					dissolvemat.SetFloat("_Dissolve", 1-visibility);
					yield return null;
				}else{
					update = false;
				}
			}else{
				if(visibility<1){
					visibility = Mathf.Min(1, visibility + Time.unscaledDeltaTime*3.5f);
					dissolvemat.SetFloat("_Dissolve", 1-visibility);
                    if (visibility == 1)
                    {
                        AnarCam.instance.prevhiddentrees.Remove(transform);
                        myRender.material = baseMat;
                        update = false;
                    }
					yield return null;
				}else{
					yield return null;
				}
			}
		}
	}
	
    public void AlwaysVisible()
    {
        canbehidden = false;
        gameObject.layer = 0;
        // leafs is assigned only here, so only objects made always visible play the leaf and sound
        // effect.
        leafs = transform.parent.GetComponentInChildren<ParticleSystem>();
    }
    public void OnTriggerEnter(Collider col)
    {
        if(canbeshaken && col.GetComponent<CuteRioter>()){
            if(leafs!=null){
                leafs.Play();
                if (treesound != null)
                {
                    treesound.Play();
                }
                else
                {
                    Sound.Manager.TreePull.Play(Random.Range(0.8f, 1.4f), 0.3f);
                }
            }
            canbeshaken = false;
            StartCoroutine(CanBeShakenReload());
        }
    }


    IEnumerator CanBeShakenReload(){
        yield return new WaitForSeconds(1);
        canbeshaken = true;
    }
}
