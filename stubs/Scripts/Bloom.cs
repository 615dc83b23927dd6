// Stand-in for the Bloom image effect of the standard assets (not its code): written from the project's calls.
using UnityEngine;

/// <summary>Image effect switched on and off by the code; nothing is drawn in the stand-in.</summary>
public class Bloom : MonoBehaviour
{
}
