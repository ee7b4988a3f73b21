/*
 * Scene singleton that copies the states of an AI_StatesDataBaseSO into an array on Awake and maps
 * states to and from their indices. It returns null for an index out of range and -1 for an
 * unknown state.
 */
using UnityEngine;

[System.Serializable]
public class MyTwoFloatsEvent : UnityEngine.Events.UnityEvent<float, float>
{
}

public class AI_StatesDataBase : MonoBehaviour
{
    public static AI_StatesDataBase instance;
    public AI_StatesDataBaseSO database;
    public AI_State[] states;

    private void Awake()
    {
        // A second copy destroys its GameObject, yet still fills its own array below.
        if (instance) {
            Destroy(gameObject);
        } else {
            instance = this;
        }

        if (database) {
            states = new AI_State[database.states.Count];
            for (int i = 0; i < database.states.Count; i++)
            states[i] = database.states[i];
        }
        
    }
    
    public AI_State GetState(int id)
    {
        if (states.Length > id && id >= 0)
            return states[id];
        else
            return null;
    }

    public int GetState(AI_State state)
    {
        for (int i = 0; i < states.Length; i++) {
            if (states[i] == state)
                return i;
        }
        return -1;
    }
}
