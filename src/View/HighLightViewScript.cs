using UnityEngine;

namespace View
{
    /// <summary>
    /// Dims the table and lifts one player's seat above it.
    /// </summary>
    public class HighLightViewScript : MonoBehaviour
    {
        private static HighLightViewScript instance;

        public static HighLightViewScript Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("HighLightView").AddComponent<HighLightViewScript>();
                    instance.gameObject.SetActive(false);
                }
                return instance;
            }
        }

        public bool isShow;

        public void SetShow(bool show)
        {
            isShow = show;
            gameObject.SetActive(show);
        }

        /// <summary>
        /// Draws the seat in front of the dimmed table.
        /// </summary>
        public void SetOrderInLayerPlayer(GameObject player)
        {
            player.transform.SetAsLastSibling();
        }
    }
}
