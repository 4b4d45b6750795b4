/*
 * Data record for one queued message, its privacy flag and category.
 */
using UnityEngine;

public class Notification 
{
    public string Message;
    public bool IsPrivate;

    public enum Type
    {
        Chat,
        JoinGroup,
        Achievement,
        Challenges,
        MultiplayerEvent,
        InGame,
    }

    public Type NotificationType;

}
