using UnityEngine;

namespace FreeCell
{
    /// <summary>
    /// One playing card. A click asks FreeCellBehavior to move it.
    /// </summary>
    public class Card : MonoBehaviour
    {
        /// <summary>
        /// Raised after each move a click made; GameManagers counts the moves with it.
        /// </summary>
        public static event System.Action action;

        /// <summary>
        /// Suits alternate black and red, so an odd suit is red.
        /// </summary>
        public int suit;
        /// <summary>
        /// The Ace is 1.
        /// </summary>
        public int rank;

        private void OnMouseDown()
        {
            if (FreeCellBehavior.Instance.Move(this))
            {
                action?.Invoke();
            }
        }
    }
}
