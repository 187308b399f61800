/*
 * Plays the avatar's smile and sad animations by setting Animator triggers when the matching
 * simple events fire; handlers are connected in Start and removed in OnDestroy so a destroyed
 * avatar stops receiving them.
 */
using UnityEngine;

public class M3AvatarAnimationController : MonoBehaviour {

	private Animator animator;

	void Start ()
    {
		EventManager.Connect(SimpleEvents.M3EventAvatarSad, AvatarSad);
		EventManager.Connect(SimpleEvents.M3EventAvatarSmile, AvatarSmile);
        animator = gameObject.GetComponent<Animator>();
	}

	void OnDestroy ()
    {
		EventManager.Disconnect (SimpleEvents.M3EventAvatarSad, AvatarSad);
		EventManager.Disconnect (SimpleEvents.M3EventAvatarSmile, AvatarSmile);
	}

	private void AvatarSmile()
	{
        animator.SetTrigger("AvatarSmile");
	}

	private void AvatarSad()
	{
        animator.SetTrigger("AvatarSad");
    }
}
