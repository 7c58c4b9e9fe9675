/*
 * On start, replays the Animator's current base-layer state from a random normalized point between
 * the clip's start and its end.
 */
using UnityEngine;

public class RandomStartTime : MonoBehaviour
{
	void Start ()
	{
	    Animator anim = this.GetComponent<Animator>();
	    AnimatorStateInfo state = anim.GetCurrentAnimatorStateInfo(0);
        anim.Play(state.fullPathHash, -1, UnityEngine.Random.Range(0f,1f));
	}
	
	void Update () 
	{
	    
	}
}
