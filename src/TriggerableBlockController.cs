/*
 * Moves a coloured door between a closed pose and an open pose taken from a matching marker
 * object. isActivated is the requested state and isLastPositionActivated the state last reached.
 * Update starts an animation whenever they differ, swaps the sprite on the first child, and eases
 * the door toward the target until moveTime has passed. Activate and Deactivate set both flags, so
 * each call restarts the move.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;

public class TriggerableBlockController : MonoBehaviour
{
    public bool isDoor = true;
    Vector3 ActivePosition;
    Quaternion ActiveRotation;
    Vector3 PassivePosition;
    Quaternion PassiveRotation;
    /// <summary>
    /// Seconds per unit of distance until Start scales it to the full move time.
    /// </summary>
    float moveTime = 0.2f;
    public Sprite activeSprite;
    public Sprite passiveSprite;

    public bool isLastPositionActivated = false;

    public bool isActivated;

    public bool mustAnimate;
    public bool shallOpen;

    float currMoveTime = 0;

    private void Start()
    {
        if (isDoor)
        {
            // A name such as Door_Red splits to the colour Red, which locates the marker
            // Door_Red_Active; the marker is hidden after its pose is read.
            var nameSplit = gameObject.name.Split('_');
            var doorColor = nameSplit[1];
            var activeDoor = GameObject.Find("Door_" + doorColor + "_Active");
            ActivePosition = activeDoor.transform.position;
            ActiveRotation = activeDoor.transform.rotation;
            activeDoor.SetActive(false);
            var distance = Vector3.Distance(transform.position, ActivePosition);
            // At 0.2 per unit, a door 3 units from its marker takes 0.6 seconds.
            moveTime = moveTime * distance;
            PassivePosition = gameObject.transform.position;
            PassiveRotation = gameObject.transform.rotation;
            GameManager.Instance.RegisterDoorInstance(this.gameObject);
        }
    }

    void Update()
    {
        if (isDoor)
        {
            if (!isLastPositionActivated && isActivated)
            {
                mustAnimate = true;
                shallOpen = true;
                gameObject.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite = activeSprite;
                currMoveTime = 0;
            }

            if (isLastPositionActivated && !isActivated)
            {
                mustAnimate = true;
                shallOpen = false;
                gameObject.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite = passiveSprite;
                currMoveTime = 0;
            }
        }

        if (mustAnimate)
        {
            // Each step lerps from the current pose by currMoveTime / moveTime, so the door eases
            // out. Time advances before the call, so the last step uses a factor of at least 1,
            // which Lerp clamps, landing the door exactly on the target.
            if (currMoveTime < moveTime)
            {
                currMoveTime += Time.deltaTime;
                mustAnimate = true;
                if (shallOpen)
                {
                    DoorActive();
                }
                else
                {
                    DoorPassive();
                }
            }
            else
            {
                // Recording the reached state stops the checks above from restarting the move next
                // frame.
                currMoveTime = moveTime;
                mustAnimate = false;
                if (shallOpen)
                {
                    isLastPositionActivated = true;
                }
                else
                {
                    isLastPositionActivated = false;
                }
            }
        }
    }

    public void DoorActive()
    {
        gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, ActivePosition, currMoveTime / moveTime);
        gameObject.transform.rotation = Quaternion.Lerp(gameObject.transform.rotation, ActiveRotation, currMoveTime / moveTime);
    }

    public void DoorPassive()
    {
        gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, PassivePosition, currMoveTime / moveTime);
        gameObject.transform.rotation = Quaternion.Lerp(gameObject.transform.rotation, PassiveRotation, currMoveTime / moveTime);
    }

    /// <summary>
    /// Setting the last reached state to the opposite value forces Update to replay the opening
    /// move even if the door is already open.
    /// </summary>
    public void Activate()
    {
        isActivated = true;
        isLastPositionActivated = false;
    }
    public void Deactivate()
    {
        isActivated = false;
        isLastPositionActivated = true;
    }
}
