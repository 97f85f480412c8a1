/*
 * Runs the game loop. Start sets the first colours, spawns a ball and enters the playing state.
 * Each frame it steps the state machine, moves any bought object under the mouse until it is
 * placed, lets a click below y -25 collect a ball, shows the score, unlocks purchase buttons and
 * blends the colours. The static PegDamage and SpinnerSpeed are read by every Peg and Spinner, so
 * an upgrade changes all of them at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Dalmevan
{
    public class GameManager : MonoBehaviour
    {
        private FSM<GameManager> m_stateMachine;

        //UI
        [SerializeField] private UiManager m_uiManager;
        [SerializeField] private Transform m_purchaseButtonsParent;
        [SerializeField] private Button m_purchaseButtonPrefab;
        [SerializeField] private PurchasableData[] m_purchasableData;
        /// <summary>
        /// m_score is spent on purchases, while m_totalScore only grows and decides unlocks; both
        /// start at 10, so buttons with an UnlockScore of 10 or less appear on the first frame.
        /// </summary>
        private int m_score = 10;
        private int m_totalScore = 10;

        //Camera & backgorund
        [SerializeField] private Camera m_camera;
        [SerializeField] private LevelData[] m_levelData;
        /// <summary>
        /// m_colourIndex is the colour being blended from and m_nextColourIndex the one being
        /// blended toward; both index m_levelData.
        /// </summary>
        private int m_colourIndex, m_nextColourIndex;
        [SerializeField] private Material[] m_foregroundMaterials;

        //Level stuff
        [SerializeField] private Ball m_ballPrefab;
        [SerializeField] private Vector3 m_ballStartPosition;
        private bool m_placingObject;
        private Transform m_objectBeingPlaced;
        public static float PegDamage = 0.1f;
        public static float SpinnerSpeed = 0.5f;
        /// <summary>
        /// Indices into m_purchasableData that already have a button, so each button is made at
        /// most once, even after it is destroyed.
        /// </summary>
        private List<int> m_instantiatedButtons;
        [SerializeField] private GameObject[] m_outerCollectZones;
        [SerializeField] private GameObject[] m_innerCollectZones;

        public UiManager UiManager
        {
            get { return m_uiManager; }
        }

        public Camera Camera
        {
            get { return m_camera; }
        }

        void Start()
        {
            // Starting at -1 makes CycleColours step to entry 0. m_nextColourIndex is still 0, so
            // the first blend runs from entry 0 to itself, and blending toward entry 1 only begins
            // after one full cycle.
            m_colourIndex = -1;
            CycleColours();
            m_instantiatedButtons = new List<int>();
            InstantiateBall();
            InitialiseStateMachine();
        }

        public void InstantiateBall()
        {
            // Init routes this ball's scoring back into OnPointsScored.
            Instantiate(m_ballPrefab, m_ballStartPosition, Quaternion.identity, transform)
                .Init(OnPointsScored);
        }

        /// <summary>
        /// Puts the scoring ball back at the start at rest. The trail is cleared so it does not
        /// draw a line back to the start. The points go to both totals.
        /// </summary>
        void OnPointsScored(Ball ball, int points)
        {
            ball.transform.position = m_ballStartPosition;
            ball.Rigidbody.velocity = Vector2.zero;
            ball.TrailRenderer.Clear();
            m_score += points;
            m_totalScore += points;
        }

        void InitialiseStateMachine()
        {
            m_stateMachine = new FSM<GameManager>(this);

            StatePlaying playingState = new StatePlaying();
            m_stateMachine.Initialise(playingState);
        }

        void Update()
        {
            m_stateMachine.Update();

            // Pressing S grants 10 points to both totals.
            if (Input.GetKeyDown(KeyCode.S))
            {
                m_score += 10;
                m_totalScore += 10;
            }

            // z is set to 0 so placed objects and raycasts stay on the 2D plane.
            Vector3 mousePos = m_camera.ScreenToWorldPoint(Input.mousePosition);
            mousePos.z = 0;

            if(m_placingObject)
            {
                m_objectBeingPlaced.position = mousePos;

                // A click places the object only inside |x| < 45 and |y| < 25. Its collider is
                // switched on at that moment.
                if(Input.GetMouseButtonDown(0) && Mathf.Abs(m_objectBeingPlaced.position.x) < 45f 
                    && Mathf.Abs(m_objectBeingPlaced.position.y) < 25f)
                {
                    //Enable Collider
                    m_objectBeingPlaced.GetComponent<Collider2D>().enabled = true;
                    m_placingObject = false;
                }
            }

            // This needs y below -25 and placement needs |y| < 25, so one click cannot do both. A
            // zero-direction raycast returns the collider under the point.
            if(Input.GetMouseButtonDown(0) && mousePos.y < -25f)
            {
                //Raycast to mouse position - collect ball
                RaycastHit2D hit = Physics2D.Raycast(mousePos, Vector2.zero);
                if(hit)
                {
                    Ball ball = hit.collider.GetComponent<Ball>();
                    if(ball)
                    {
                        ball.Collect();
                    }
                }
            }

            m_uiManager.SetScore(m_score);
            CheckForNewButtons();
            CycleColoursConstantly();
        }

        private void CheckForNewButtons()
        {
            for (int i = 0; i < m_purchasableData.Length; i++)
            {
                //Check if we can unlock new buttons
                if(!m_instantiatedButtons.Contains(i) && m_totalScore >= m_purchasableData[i].UnlockScore)
                {
                    m_instantiatedButtons.Add(i);
                    CreateButton(i);
                }
            }
        }
        void CreateButton(int index)
        {
            Button newButton = Instantiate(m_purchaseButtonPrefab, m_purchaseButtonsParent);
            // The lambda captures index and newButton, so each button buys its own entry and can
            // destroy itself.
            newButton.onClick.AddListener(() => TryBuyObject(m_purchasableData[index], newButton.gameObject));

            // The button label reads "Name: Cost".
            string name = string.Format("{0}: {1}", m_purchasableData[index].Name, m_purchasableData[index].Cost);
            newButton.GetComponentInChildren<TextMeshProUGUI>().SetText(name);
        }

        public void TryBuyObject(PurchasableData data, GameObject button)
        {
            //Can't afford
            if (m_score < data.Cost) { return; }
            // Only one placed object can follow the mouse at a time; buying another is refused
            // before any cost is taken.
            if (data.IsObject && data.IsPlaced && m_placingObject) { return; }
            // The cost is taken before branching, so every path below has already been paid for.
            m_score -= data.Cost;
            
            if(data.IsObject)
            {
                //Paddle - requires button click
                if (data.IsPlaced)
                {
                    // Placed objects keep their button, so they can be bought again once the
                    // current one is placed.
                    m_placingObject = true;
                    m_objectBeingPlaced = Instantiate(data.Object, transform);
                    return;
                }

                //Ball - spawns immediately
                InstantiateBall();
                // Ball and upgrade buttons are destroyed after use; their index stays in
                // m_instantiatedButtons, so CheckForNewButtons never recreates them.
                Destroy(button);
            }
            else
            {
                switch (data.Name)
                {
                    case "Peg Health":
                        // Each purchase divides damage by 1.5, e.g. 0.1 becomes about 0.0667, so
                        // pegs take 1.5 times as many hits.
                        PegDamage /= 1.5f;
                        Destroy(button);
                        break;
                    case "Spinner Speed":
                        // One purchase takes the shared multiplier from 0.5 to 1.1.
                        SpinnerSpeed += 0.6f;
                        Destroy(button);
                        break;
                    case "Outer Collect":
                        for (int i = 0; i < m_outerCollectZones.Length; i++)
                        {
                            m_outerCollectZones[i].SetActive(true);
                        }
                        Destroy(button);
                        break;
                    case "Inner Collect":
                        for (int i = 0; i < m_innerCollectZones.Length; i++)
                        {
                            m_innerCollectZones[i].SetActive(true);
                        }
                        Destroy(button);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Steps to the next level entry, wrapping to 0, and applies its background and light
        /// colour at once rather than blending.
        /// </summary>
        public void CycleColours()
        {
            m_colourIndex++;
            if(m_colourIndex == m_levelData.Length)
            {
                m_colourIndex = 0;
            }

            m_camera.backgroundColor = m_levelData[m_colourIndex].BackgroundColor;

            for (int i = 0; i < m_foregroundMaterials.Length; i++)
            {
                m_foregroundMaterials[i].SetColor("_MainColor", m_levelData[m_colourIndex].LightColor);
            }
        }

        private float m_colourChangeDelta;
        [SerializeField] private float m_colourChangeSpeed;
        
        public void CycleColoursConstantly()
        {
            // With m_colourChangeSpeed 0.5, the delta reaches 1 after 2 seconds, which is one full
            // blend.
            m_colourChangeDelta += Time.deltaTime * m_colourChangeSpeed;

            Color nextColour = Color.Lerp(m_levelData[m_colourIndex].BackgroundColor,
                m_levelData[m_nextColourIndex].BackgroundColor, 
                m_colourChangeDelta);
            
            m_camera.backgroundColor = nextColour;

            Color nextLightColour = Color.Lerp(m_levelData[m_colourIndex].LightColor,
                m_levelData[m_nextColourIndex].LightColor,
                m_colourChangeDelta);

            for (int i = 0; i < m_foregroundMaterials.Length; i++)
            {
                m_foregroundMaterials[i].SetColor("_MainColor", nextLightColour);
            }

            if(m_colourChangeDelta < 1) { return; }

            // Subtracting 1 keeps the overshoot, so 1.02 becomes 0.02 and the next blend does not
            // lose time.
            m_colourChangeDelta--;
            m_colourIndex = m_nextColourIndex;
            m_nextColourIndex++;

            if (m_nextColourIndex == m_levelData.Length)
            {
                m_nextColourIndex = 0;
            }
        }
    }
}
