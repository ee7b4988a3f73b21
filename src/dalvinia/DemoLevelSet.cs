/*
 * Picks one room-rules prefab per scene load and instantiates it. It wires the instance to the
 * level generator and party manager in offline mode and relays its win and loss events to this
 * object's own UnityEvents. With usePlayerPrefs, the chosen index is saved, so successive loads
 * cycle through levelSets. ReturnToMenu destroys objectsToDestroy before loading menuScene.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace dalvinia
{
    public class DemoLevelSet : MonoBehaviour
    {
        public DemoLevelSetItem[] levelSets;
        public PartyManager partyManager;
        public LevelGenerator levelGenerator;
        public UnityEvent whatToDoONOfflineCompletionWin;
        public UnityEvent whatToDoONOfflineCompletionLoss;
        public string menuScene;

        public GameObject[] objectsToDestroy;
        public bool usePlayerPrefs = true;
        
        void Awake()
        {
            int levelIndex = 0;
            
            if (usePlayerPrefs)
            {
                levelIndex = PlayerPrefs.GetInt("rndlevel", 0);
            }

            // The stored index is advanced and wrapped before use. With three sets, a stored 2
            // becomes 3 and wraps to 0. A first run reads the default 0 and picks set 1.
            levelIndex++;

            if (levelIndex >= levelSets.Length)
            {
                levelIndex = 0;
            }
            
            if (usePlayerPrefs)
            {
                PlayerPrefs.SetInt("rndlevel", levelIndex);
            }
            
            GameObject roomRulesGo = Instantiate(levelSets[levelIndex].roomRules);

            RoomRules roomRules = roomRulesGo.GetComponent<RoomRules>();

            // Listeners are added only when the instance has a RoomRules component.
            if (roomRules)
            {
                roomRules.levelGenerator = levelGenerator;
                roomRules.partyManager = partyManager;

                roomRules.isOffline = true;
                
                roomRules.whatToDoONOfflineCompletionWin.AddListener(Win);
                roomRules.whatToDoONOfflineCompletionLoss.AddListener(Loose);
                roomRules.isOffline = true;
            }
        }

        public void Win()
        {
            whatToDoONOfflineCompletionWin.Invoke();
        }

        public void Loose()
        {
            whatToDoONOfflineCompletionLoss.Invoke();
        }

        public void ExitApp()
        {
            Application.Quit();
        }

        public void ReturnToMenu()
        {
            foreach (var o in objectsToDestroy)
            {
                Destroy(o);
            }
            
            SceneManager.LoadScene(menuScene);
        }
    }

    [System.Serializable]
    public class DemoLevelSetItem
    {
        public GameObject roomRules;
    }
}
