/*
 * Holds references to game-room HUD elements for other code to use. The behaviour here wires the
 * reload, slide, fast-sword and revive buttons to GameRoomManager's touch handlers while the
 * object is enabled. OnEnable adds the listeners to the current manager and remembers it, and
 * OnDisable removes them from that same remembered manager. Pairing the two keeps listeners from
 * piling up across enable and disable cycles, which would make one tap call a handler several
 * times.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

namespace dalvinia {
    public class GameRoomControlsManager : MonoBehaviour
    {
        public LevelTaskStats levelTaskStats;
        //UI Text
        public Transform AttackLookMarkerTransform;
        public TextMeshProUGUI weaponAmmoMagazine;
        public TextMeshProUGUI weaponAmmoMax;
        public TextMeshProUGUI kills;
        public GameObject canvasObject;
        public int killsCount;

        //UI Image
        public AI_UI_Healthbar player1HealthBars;
        public MapMarker exitMapMarker;
        public MapMarker player1MapMarker;
        public MapMarker player2MapMarker;
        public MapMarker player3MapMarker;
        public GameObject uiMessageKillAll;
        public GameObject uiMessageNextLevel;
        public GameObject uiMessageWaveClear;
        public GameObject uiMessageGetToNextPoint;
        public GameObject uiMessageDataCollected;

        public MapMarker player1Emote;
        public MapMarker player2Emote;
        public MapMarker player3Emote;

        public MapNavigationPointRenderer mapNavigationPointRenderer;

        public GameObject crossDamageObject;

        public Button buttonReload;
        public Button buttonSlide;
        public Button buttonFastSword;
        public Button buttonRevive;

        /// <summary>
        /// The manager whose handlers were added, kept so that removal targets that same object
        /// even if the singleton has changed since.
        /// </summary>
        private GameRoomManager wiredManager;

        void OnEnable() {
            // If no manager exists yet, nothing is wired, and OnDisable then has nothing to undo.
            if(GameRoomManager.instance) {
                wiredManager = GameRoomManager.instance;
                buttonReload.onClick.AddListener(GameRoomManager.instance.TouchReload);
                buttonSlide.onClick.AddListener(GameRoomManager.instance.TouchSlide);
                buttonFastSword.onClick.AddListener(GameRoomManager.instance.TouchFastSword);
                buttonRevive.onClick.AddListener(GameRoomManager.instance.TouchRevive);
            }
        }

        void OnDisable() {
            // ReferenceEquals skips Unity's overloaded null check, so a manager that has already
            // been destroyed still counts as present and its listeners are still removed.
            if(!ReferenceEquals(wiredManager, null)) {
                buttonReload.onClick.RemoveListener(wiredManager.TouchReload);
                buttonSlide.onClick.RemoveListener(wiredManager.TouchSlide);
                buttonFastSword.onClick.RemoveListener(wiredManager.TouchFastSword);
                buttonRevive.onClick.RemoveListener(wiredManager.TouchRevive);
                // Clearing the reference stops a second removal and lets the next OnEnable wire
                // the buttons afresh.
                wiredManager = null;
            }
        }
    }
}
