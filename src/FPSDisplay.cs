using UnityEngine;

/// <summary>
/// The frame-rate display of the main scene; ScriptContainerChecker only needs it to be there.
/// </summary>
public class FPSDisplay : MonoBehaviour
{
}
