/*
 * Drives a pressure plate from its 2D collider contact, playing Pushed or UnPushed animations and
 * reporting each change to the GameManager. Update sets colliding at once on contact but clears it
 * only after six frames in a row without contact. The activated guard makes each transition report
 * once. Calls with comingFromTrigger false set or clear activatedByPeer, which stops Update from
 * changing the state until a peer deactivation clears it.
 */
using UnityEngine;

public class PushoverController : MonoBehaviour
{
    Animation basicAnimation;
    BoxCollider2D collider2D;
    bool colliding;
    bool activated;
    bool activatedByPeer;
    int deactivateCounter;
    // Use this for initialization
    void Start()
    {
        basicAnimation = gameObject.GetComponent<Animation>();
        collider2D = gameObject.GetComponent<BoxCollider2D>();
    }

    // Update is called once per frame
    void Update()
    {
        if (collider2D.IsTouchingLayers())
        {
            colliding = true;
            deactivateCounter = 0;
        }
        else
        {
            ++deactivateCounter;
            // For example, if contact stops at frame 1, colliding stays true through frame 5 and
            // clears at frame 6.
            if (deactivateCounter == 6)
            {
                colliding = false;
                deactivateCounter = 0;
            }
        }
        if (!activated && colliding && !activatedByPeer)
        {
            Activated(true);
        }
        if (activated && !colliding && !activatedByPeer)
        {
            Deactivated(true);
        }
    }

    public void Activated(bool SendData, bool comingFromTrigger = true)
    {
        if (!activated)
        {
            MoreMountains.CorgiEngine.GameManager.Instance.LeverActivated(this.gameObject.name, SendData);
            basicAnimation.clip = basicAnimation.GetClip("Pushed");
            basicAnimation.Play(PlayMode.StopAll);
            activated = true;
        }

        // The peer flag is set even if the plate was already activated locally.
        if (!comingFromTrigger)
        {
            activatedByPeer = true;
        }
    }

    public void Deactivated(bool SendData, bool comingFromTrigger = true)
    {
        if (activated)
        {
            MoreMountains.CorgiEngine.GameManager.Instance.LeverDeactivated(this.gameObject.name, SendData);
            basicAnimation.clip = basicAnimation.GetClip("UnPushed");
            basicAnimation.Play(PlayMode.StopAll);
            activated = false;
        }

        if (!comingFromTrigger)
        {
            activatedByPeer = false;
        }
    }
}
