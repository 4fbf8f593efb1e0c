// Stands in for the phone's share sheet: the subject and text are printed instead of shared.
using UnityEngine;

namespace PartaGames.Social
{
    public static class NativeShare
    {
        public static void Share(string subject, string text)
        {
            Debug.Log("Share subject=" + subject + " text=" + text);
        }
    }
}
