// Stand-in for the QuickRopes line rope component (only held as a reference by the project).
using UnityEngine;

public class QuickRopeLineRope : MonoBehaviour
{
}
