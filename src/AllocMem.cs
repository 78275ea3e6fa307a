using UnityEngine;

/// <summary>
/// メモリ確保システム. Nothing calls into it; on .NET the heap needs no reservation at start-up.
/// </summary>
public class AllocMem : MonoBehaviour
{
}
