using UnityEngine;

/// <summary>
/// Red-dot badges on the map buttons.
/// </summary>
public class NotificatorsManager : MonoBehaviour
{
    public GameObject mailBadge;

    /// <summary>
    /// Shows the mail badge while a gift or mail is waiting.
    /// </summary>
    public void SetMail(bool hasMail)
    {
        mailBadge.SetActive(hasMail);
    }
}
