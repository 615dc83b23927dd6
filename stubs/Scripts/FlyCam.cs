// Stand-in for the FlyCam free-fly camera script (not its code): written from the project's calls.
using UnityEngine;

/// <summary>Debug free-fly camera; the code only finds it and disables it.</summary>
public class FlyCam : MonoBehaviour
{
}
