/*
 * Holds a message type number and its text as serialized fields.
 */
using Newtonsoft.Json;
using UnityEngine;

public class Comment : MonoBehaviour
{
    public int                  msg_type    = 0;
    public string               text        = string.Empty;
}
