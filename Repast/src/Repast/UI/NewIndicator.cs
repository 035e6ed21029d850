using UnityEngine;

namespace Repast.UI
{
    /// <summary>
    /// The "new" mark on a source button or a collected-data tile; it shows until hidden.
    /// </summary>
    public class NewIndicator : MonoBehaviour
    {
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
