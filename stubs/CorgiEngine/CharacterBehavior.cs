// Stand-in for the Corgi Engine's CharacterBehavior: the player character's component (no member is called).
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class CharacterBehavior : MonoBehaviour
    {
    }
}
