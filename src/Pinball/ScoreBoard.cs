using System.Collections.Generic;
using UnityEngine;

namespace Pinball
{
	/// <summary>
	/// Deals one digit to each pocket. After three pocket trips it awards a bonus when the score,
	/// read in trip order, is the largest number the dealt digits make, for example 3, 2, 1 giving
	/// 321. Otherwise it drops disarmed, with no trip.
	/// </summary>
	public class ScoreBoard : PinballComponent
	{
        private const int k_scoreDigits = 3;

        public TextMesh m_scoreTextMesh;
        public UIFlyingNode.Type m_flyNodeType;
        public GameObject m_flyNodeStartPoint;
        public ScorePocket[] m_scorePockets;
        private int m_childTrips = 0;
        private int m_score;
        // sets of seed digits indexed by trip count
        int[][] m_seedNumbers = new int[][] { 
            new []{1, 2, 3, 1, 2, 3}, // first time - add an extra 1, 2 and 3.  In other words 50% desirability for 1, 2 and 3
            new []{1, 2, 3, 4, 1, 2}, //next time - add an 4 and 1.  
            new []{1, 2, 3, 4, 5, 2},
            new []{1, 2, 3, 4, 5, 6},
            new []{2, 3, 4, 5, 6, 7},
            new []{3, 4, 5, 6, 7, 8},
            new []{4, 5, 6, 7, 8, 9},
            new []{5, 5, 6, 7, 8, 9},
            new []{5, 6, 6, 7, 8, 9},
            new []{5, 6, 7, 7, 8, 9},
        };

        private List<int> m_deckOfDigits;
        private List<int> m_currentDigits; 

        public void Awake()
		{	
		}

        public override void OnReset()
        {
            if (m_scorePockets == null)
            {
                m_scorePockets = gameObject.GetComponentsInChildren<ScorePocket>(true);
            }
            // -1 shows a blank text. 0 shows "___".
            Score = -1;
            m_childTrips = 0;
            m_currentDigits = new List<int>();
            ShuffleTheDigits();
        }

        void Update()
        {
            if (IsUp
                    && !PinballGameObjectInstance.IsTripped()
                    && !PinballGameObjectInstance.StateIsChanging())
            {
                // Every pocket that reports tripped during a frame adds one digit. Score 12 and
                // pocket 3 give 123.
                foreach (ScorePocket scorePocket in m_scorePockets)
                {
                    if (scorePocket.IsTripped())
                    {
                        m_childTrips++;
                        Score *= 10;
                        Score += scorePocket.Score;
                    }
                }
                if (m_childTrips == k_scoreDigits)
                {
                    if (!DigitsAreInOrderOfNumber(Score))
                    {
                        PinballGameObjectInstance.OnDisarm();
                    }
                    else
                    {

                        MonoSingleton<GameController>.Instance.BonusCounter++;
                    }

                        // The drop happens in both cases, and SetUp(false) then sends the score
                        // out.
                        PinballGameObjectInstance.GoDown();
                }
            }
        }

        public override bool SetUp(bool isUp)
        {
            bool didGoUp = base.SetUp(isUp);
            if (isUp)
            {
                if (didGoUp)
                {
                    // shuffle the deck if we are going to need more digits that they have left in the deck
                    if (m_deckOfDigits.Count < m_scorePockets.Length)
                    {
                        ShuffleTheDigits();
                    }
                    m_currentDigits.Clear();
                    // deal digits from the deck and set their values into the score pockets
                    foreach (ScorePocket scorePocket in m_scorePockets)
                    {
                        int digit = m_deckOfDigits[0];
                        scorePocket.Set(digit);
                        m_currentDigits.Add(digit);
                        m_deckOfDigits.RemoveAt(0);
                    }
                    m_childTrips = 0;
                    Score = 0;
                }

            }
            else
            {
                // Only a score above zero is sent out. -1 marks it as already sent.
                if (Score > 0)
                {
                    MonoSingleton<UIFlyingNodeController>.Instance.AddToScore(Score, m_flyNodeStartPoint.transform, m_flyNodeType);
                    Score = -1;
                }
            }
            return didGoUp;
        }
   
		string ScoreText { set { m_scoreTextMesh.text = value; } }
		
		public int Score
		{
            get
            {
                return m_score;
            }
            set
            {
                m_score = value;
                // Padded to three places with underscores. 7 shows "7__" and 42 shows "42_".
                if (m_score >= 100)
                {
                    ScoreText = string.Format("{0}", m_score.ToString());
                }
                else if (m_score >= 10)
                {                
                    ScoreText = string.Format("{0}_", m_score.ToString());
                }
                else if (m_score > 0)
                {
                    ScoreText = string.Format("{0}__", m_score.ToString());
                }
                else if (m_score == 0)
                {
                    ScoreText = string.Format("___");
                }
                else
                {
                    ScoreText = string.Empty;
                }
            }
		}


        void ShuffleTheDigits()
        {
            // The trip count picks the seed row and is capped at the last row, so later rounds
            // deal higher digits.
            int seedListOfNumbers = Mathf.Min(GetTripCounter(), (m_seedNumbers.Length - 1));
            List<int> digitList = new List<int>(m_seedNumbers[seedListOfNumbers]);
            m_deckOfDigits = digitList.ShuffleFast();
        }

        bool DigitsAreInOrderOfNumber(int number)
        {
            // rearranging digits by ones, tens, hundreds (if more than 3 digits just leave the last three there)
            int[] placeMarker = new int[] {1, 10, 100};

            // This sorts m_currentDigits in place. It assumes at least three digits, and the
            // highest three are used.
            m_currentDigits.Sort((x, y) => { return x.CompareTo(y); } );
            
            int largestNumber = 0;
            for (int i = 0; i < k_scoreDigits; i++)
            {
                // The sorted digits are weighted with the smallest first. 1, 2, 3 gives 1 + 20 +
                // 300 = 321.
                largestNumber += m_currentDigits[i + m_currentDigits.Count - k_scoreDigits] * placeMarker[i];
            }
            return number == largestNumber;
        }
    }
}
