/*
 * Moves a player object one unit per key press while the editor reports play mode, and turns off a
 * camera on the player when the scene starts in edit mode. Update turns arrow or WASD presses into
 * a step direction, and Move checks the straight path to the target against blockingLayer before
 * jumping there.
 */
using UnityEngine;
using SME;

//This class detects keypress, and moves the player object.
public class Player2DExample : MonoBehaviour
{

    public LayerMask blockingLayer;         //Layer on which collision will be checked.
    
    private BoxCollider2D boxCollider;      //Collision detection component.

    // Use this for initialization
    protected void Start()
    {
        // Cached so Move can switch this collider off around its own line cast.
        boxCollider = GetComponent<BoxCollider2D> ();

        if (SnappyMapEditor.Instance.IsInEditMode())
        {
            // GetComponentsInChildren also searches this object itself, so index 0 is the first
            // camera found on it or on its children.
            gameObject.GetComponentsInChildren<Camera>()[0].gameObject.SetActive(false);

        }
    }

    void Update ()
    {
        if (SnappyMapEditor.Instance.IsInPlayMode())
        {
            int horizontal = 0;     
            int vertical = 0;

            // The checks run in order and later ones overwrite earlier ones, so pressing up and
            // down in the same frame gives -1; horizontal and vertical can both be set, which
            // gives a diagonal step.
            if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W))
            {
                vertical = 1;
            }
            if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S))
            {
                vertical = -1;
            }

            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
            {
                horizontal = -1;
            }

            if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
            {
                horizontal = 1;
            }

            if (horizontal != 0 || vertical != 0)
            {
                RaycastHit2D hit;
                Move(horizontal, vertical, out hit);

            }
        }
    }

    //Handling player move method
    protected bool Move (int xDir, int yDir, out RaycastHit2D hit)
    {

        Vector2 start = transform.position;
        Vector2 end = start + new Vector2(xDir, yDir);
        
        // The collider is off during the cast so the line, which starts inside it, doesn't report
        // the player itself as a hit.
        boxCollider.enabled = false;
        hit = Physics2D.Linecast(start, end, blockingLayer);
        boxCollider.enabled = true;
        
        // A clear path moves the object the full step and keeps its z; a hit leaves it in place,
        // returns false and passes the hit back.
        if (hit.transform == null)
        {
            transform.position = new Vector3(end.x,end.y,transform.position.z);
            return true;
        }
        
        return false;
    }
}
