using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FreeCell
{
    /// <summary>
    /// Deals and plays one FreeCell game: piles on the table, free cells and a foundation a suit.
    /// The deal settings are static so that GameManagers can set them before NewGame runs.
    /// </summary>
    public class FreeCellBehavior : MonoBehaviour
    {
        public static int Cells, Suits, Stacks, Difficulty;
        public static FreeCellBehavior Instance;

        /// <summary>
        /// Raised when every card of the deal is on the foundations.
        /// </summary>
        public static event System.Action winner;

        [SerializeField] private Card cardPrefab;
        /// <summary>
        /// Thirteen faces a suit, at suit * 13 + rank - 1.
        /// </summary>
        [SerializeField] private Sprite[] faces;

        private List<Card>[] piles = new List<Card>[0], cells = new List<Card>[0], foundations = new List<Card>[0];
        private readonly Stack<(List<Card> from, List<Card> to)> moves = new Stack<(List<Card> from, List<Card> to)>();
        private int count;

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Removes the last deal, shuffles Suits x (13 + Difficulty) cards with the seed and deals
        /// them round the piles, one a frame.
        /// </summary>
        public IEnumerator NewGame(int seed)
        {
            foreach (Card old in piles.Concat(cells).Concat(foundations).SelectMany(place => place))
            {
                Destroy(old.gameObject);
            }
            piles = Places(Stacks);
            cells = Places(Cells);
            foundations = Places(Suits);
            moves.Clear();
            var random = new System.Random(seed);
            List<int> deck = Enumerable.Range(0, Suits * 13).Where(face => face % 13 < 13 + Difficulty).OrderBy(face => random.Next()).ToList();
            count = deck.Count;
            for (int n = 0; n < deck.Count; n++)
            {
                Card card = Instantiate(cardPrefab, transform);
                card.suit = deck[n] / 13;
                card.rank = deck[n] % 13 + 1;
                card.GetComponent<SpriteRenderer>().sprite = faces[deck[n]];
                piles[n % Stacks].Add(card);
                Layout();
                yield return null;
            }
        }

        /// <summary>
        /// Moves a card on top of a pile or in a free cell to the first place it may go: its
        /// foundation, a pile with cards, an empty pile, a free cell. False when it stays.
        /// </summary>
        public bool Move(Card card)
        {
            List<Card> from = piles.Concat(cells).FirstOrDefault(place => place.LastOrDefault() == card);
            List<Card> to = from == null ? null : new[] { foundations[card.suit] }
                .Concat(piles.Where(place => place.Count > 0))
                .Concat(piles.Where(place => place.Count == 0))
                .Concat(cells)
                .FirstOrDefault(place => place != from && Fits(card, from, place));
            if (to == null)
            {
                return false;
            }
            from.Remove(card);
            to.Add(card);
            moves.Push((from, to));
            Layout();
            if (foundations.Sum(place => place.Count) == count)
            {
                winner?.Invoke();
            }
            return true;
        }

        /// <summary>
        /// Takes back the last move, if there is one.
        /// </summary>
        public void Undo()
        {
            if (moves.Count == 0)
            {
                return;
            }
            (List<Card> from, List<Card> to) = moves.Pop();
            from.Add(to[to.Count - 1]);
            to.RemoveAt(to.Count - 1);
            Layout();
        }

        /// <summary>
        /// A foundation takes its suit's next rank, a pile one rank lower in the other colour, an
        /// empty pile or cell any card; a lone card does not go to an empty place of its own kind.
        /// </summary>
        private bool Fits(Card card, List<Card> from, List<Card> place)
        {
            if (place == foundations[card.suit])
            {
                return place.Count == card.rank - 1;
            }
            if (place.Count == 0)
            {
                return from.Count > 1 || cells.Contains(place) != cells.Contains(from);
            }
            Card top = place[place.Count - 1];
            return !cells.Contains(place) && top.rank == card.rank + 1 && top.suit % 2 != card.suit % 2;
        }

        private static List<Card>[] Places(int number)
        {
            return Enumerable.Range(0, number).Select(place => new List<Card>()).ToArray();
        }

        /// <summary>
        /// Piles side by side with their cards overlapping down the table; free cells, then the
        /// foundations, in a row above.
        /// </summary>
        private void Layout()
        {
            Place(piles, 0, 0f, 0.3f);
            Place(cells, 0, 1f, 0f);
            Place(foundations, cells.Length, 1f, 0f);
        }

        private static void Place(List<Card>[] places, int column, float y, float step)
        {
            for (int p = 0; p < places.Length; p++)
            {
                for (int n = 0; n < places[p].Count; n++)
                {
                    places[p][n].transform.position = new Vector3(column + p, y - n * step, -n);
                }
            }
        }
    }
}
