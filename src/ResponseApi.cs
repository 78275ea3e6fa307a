/*
 * Holds the status fields common to a server reply. Every numeric field starts at -1 and every
 * string field starts empty, so an unset field differs from a zero or a real message.
 */
using UnityEngine;

public class ResponseApi
{
    public int resCode;

    public int errorId;

    public string errorMsg;

    public string mainteMsg;

    public string binVersionMsg;

    public int dataCacheVersion;

    public ResponseApi()
    {
        this.resCode = -1;
        this.errorId = -1;
        this.errorMsg = string.Empty;
        this.mainteMsg = string.Empty;
        this.binVersionMsg = string.Empty;
        this.dataCacheVersion = -1;
    }
}
