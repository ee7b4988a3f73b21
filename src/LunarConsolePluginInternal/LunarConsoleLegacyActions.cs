/*
 * Registers a serialized list of legacy console actions when action support is enabled, and
 * unregisters them when the component is destroyed. Awake and Start both destroy the component if
 * actions are disabled. Registration waits for Start, so actions added before then are included.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LunarConsolePluginInternal
{
    [Obsolete("Use 'Lunar Console Action' instead")]
    public class LunarConsoleLegacyActions : MonoBehaviour
    {
        [SerializeField]
        bool m_dontDestroyOnLoad;

        [SerializeField, HideInInspector]
        List<LunarConsoleLegacyAction> m_actions;

        void Awake()
        {           
            if(!actionsEnabled)
            {
                // Destroy removes only this component and not before the end of the frame, so the
                // persistence step below still runs.
                Destroy(this);
            }
            if (m_dontDestroyOnLoad)
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        void Start()
        {
            if (actionsEnabled)
            {
                foreach (LunarConsoleLegacyAction action in m_actions)
                {
                    action.Register();
                }
            }
            else
            {
                Destroy(this);
            }
        }

        void OnDestroy()
        {
            if (actionsEnabled)
            {
                foreach (LunarConsoleLegacyAction action in m_actions)
                {
                    action.Unregister();
                }
            }
        }

        public void AddAction(LunarConsoleLegacyAction action)
        {
            m_actions.Add(action);
        }

		public List<LunarConsoleLegacyAction> actions 
		{
			// Returns the live list, so callers' changes affect what OnDestroy unregisters.
			get { return m_actions; }
		}

        private bool actionsEnabled
        {
            get { return LunarConsoleConfig.actionsEnabled; }
        }
    }
}
