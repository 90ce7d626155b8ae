// Stand-in for 2D Toolkit's tk2dButton: the button component that passes itself to its handlers
// (the game only uses it as the handlers' sender type).
using UnityEngine;

public class tk2dButton : MonoBehaviour
{
}
