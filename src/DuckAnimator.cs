using UnityEngine;
using System.Collections.Generic;
using Pinball;

//class for control duck animation

public class DuckAnimator : MonoBehaviour
{
    /// <summary>
    /// Distances from the catcher that decide between the returning and scared animations.
    /// </summary>
    const float k_scaredLineZ = 3f;
    const float k_scaredDisX = 1.5f;

    // Animator hash reference, used to check the current animation state
    public static int IDLE = Animator.StringToHash("Base.idle");
    public static int SWIM = Animator.StringToHash("Base.swim");
    public static int EAT  = Animator.StringToHash("Base.eat");
	public static int LANDING = Animator.StringToHash("Base.landing");
	public static int FLY  = Animator.StringToHash("Base.fly");
	public static int COLLISION  = Animator.StringToHash("Base.collision");
  	public static int CATCHER = Animator.StringToHash("Base.catchers");
    public static int RETURNING = Animator.StringToHash("Base.returning");
	public static int SCARED = Animator.StringToHash("Base.scared");
    public static int NEST = Animator.StringToHash("Base.nest");    
    
    public enum AnimationParam
    {
        SWIM_FAST
    }
        
	/// <summary>
	/// Maps a state hash to the bool that requests that state. The hashes carry the "Base." layer
	/// prefix so they compare with nameHash.
	/// </summary>
	Dictionary<int,string> m_aniStates;
    Dictionary<AnimationParam,string> m_aniParams;

	Animator m_animator;
    HeadLookController m_headController;

    string m_parName;

	//for initialization
	void Awake()
    {
        InitAnimations();

        m_headController = GetComponent<HeadLookController>();
        if (m_headController == null)
        {
            Debug.Log("[DK]--component HeadLookController not found, duck can't look around");
        }

        //initially set not to look at anything
        this.LookAt(null);
    }

	public void ResetAnimator()
	{
		// m_animator is set only here. Until this is called, every animation call returns without
		// effect.
		m_animator = GetComponentInChildren<Animator>();
	}

    void FixedUpdate()
    {
        if (m_animator == null)
        {
            return;
        }

        // Once layer 0 is in a state, that state's request bool is cleared, so a PlayAnimation
        // call triggers one transition instead of holding it.
        AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
	    if ( m_aniStates.TryGetValue(info.nameHash, out m_parName))
	    {
			m_animator.SetBool(m_parName, false);
	    }
    }

    public void UpdateReturing()
    {
        var catcher = GameController.Instance.m_catcher;
        Vector3 catcherPosition = catcher.transform.position;
        // Returning when more than 3 units past the catcher in z, or within 1.5 of it in x;
        // otherwise scared.
        if (transform.position.z > catcherPosition.z + k_scaredLineZ
            || Mathf.Abs(transform.position.x - catcherPosition.x) < k_scaredDisX)
        {
            PlayAnimation(RETURNING, false);
        }
        else
        {
            PlayAnimation(SCARED, false);
        }

    }

	void InitAnimations() 
	{
		m_aniStates = new Dictionary<int, string>();
		// Dictionary.Add throws on a duplicate key, so every state hash must be distinct.
		m_aniStates.Add(IDLE, "bIdle");
        m_aniStates.Add(SWIM, "bSwim");
        m_aniStates.Add(EAT,  "bEat");
        m_aniStates.Add(LANDING, "bLanding");
        m_aniStates.Add(FLY, "bFly");
        m_aniStates.Add(COLLISION, "bCollision");
        m_aniStates.Add(CATCHER, "bCatchers");
        m_aniStates.Add(RETURNING, "bReturning");
		m_aniStates.Add(SCARED, "bScared");
        m_aniStates.Add(NEST, "bNest");
        
        
        m_aniParams = new Dictionary<AnimationParam, string>();
        m_aniParams.Add(AnimationParam.SWIM_FAST,"bSwimFast");
	}

    /// <summary>
    /// set/reset target for headLookController
    /// </summary>
    /// <param name="target">if null, nothing to look at, animation in idle mode will over write headLookController</param>
    public void LookAt(Transform target)
    {
        if (m_headController == null)
        {
            return;
        }

        if(target != null)
        {
            m_headController.target = target.position;
            m_headController.overrideAnimation = true;
            // Effect 1 gives head tracking full weight over the animation. Effect 0 in the else
            // branch hands control back to the animation.
            m_headController.effect = 1;
        }
        else
        {
            m_headController.overrideAnimation = false;
            m_headController.effect = 0;
        }
    }

    /// <summary>
    /// triger an animation, will set the animator parameter to true, animation will start only the point meets transition condition
    /// </summary>
    /// <param name="animationName">enum value of animation hash</param>
    /// <param name="forceRestart">if true: animation will restart immediately; if false : animation will restart after a transition</param>
	public void PlayAnimation(int animationName, bool forceRestart = false) 
	{
        if(m_animator==null)
        {
            return;
        }

		// Already in the requested state: nothing happens unless forceRestart is set. Hashes not
		// in the map are ignored.
		if (m_animator.GetCurrentAnimatorStateInfo(0).nameHash == animationName && !forceRestart) 
        {
			return;
		}

        if ( m_aniStates.TryGetValue(animationName, out m_parName))
        {
            m_animator.SetBool(m_parName, true);
		}
	}




    /// <summary>
    /// set bool parameter that will be used by animationController
    /// </summary>
    /// <param name="animationName">enum value of control, mapped to the animator parameter name</param>
	public void SetAnimationParameter(AnimationParam animationName, bool flag) 
	{
        if (m_animator == null)
        {
            return;
        }

        // Parameters missing from m_aniParams are ignored.
        if (m_aniParams.TryGetValue(animationName, out m_parName))
        {
            m_animator.SetBool(m_parName, flag);
        }
	}


}
