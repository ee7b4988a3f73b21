// Stand-in for the Lunar Console plugin's actions (LunarConsolePluginInternal): CAction, the legacy
// action that a LunarConsoleLegacyActions component registers, and LunarConsoleConfig.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace LunarConsolePluginInternal
{
    public static class LunarConsoleConfig
    {
        /// <summary>Whether console actions are registered at all; on, as in a build with the console.</summary>
        public static bool actionsEnabled = true;
    }

    /// <summary>A named console action with a unique Id; Execute runs it.</summary>
    public class CAction
    {
        static int nextId;

        public int Id { get; private set; }
        public string Name { get; private set; }
        public Action ActionDelegate { get; private set; }

        public CAction(string name, Action actionDelegate)
        {
            Id = ++nextId;
            Name = name;
            ActionDelegate = actionDelegate;
        }

        /// <summary>Runs the action; an exception is logged, as the console would.</summary>
        public bool Execute()
        {
            try
            {
                ActionDelegate?.Invoke();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }
    }

    /// <summary>The console's list of registered actions, in registration order. Host.Reset empties it.</summary>
    public static class CActionRegistry
    {
        static readonly List<CAction> actions = new List<CAction>();

        static CActionRegistry()
        {
            Host.HostReset += actions.Clear;
        }

        public static IList<CAction> Actions { get { return actions.AsReadOnly(); } }

        public static CAction Register(string name, Action actionDelegate)
        {
            var action = new CAction(name, actionDelegate);
            actions.Add(action);
            return action;
        }

        public static bool Unregister(CAction action) { return actions.Remove(action); }

        public static CAction Find(string name) { return actions.Find(a => a.Name == name); }
    }

    /// <summary>A titled action whose onClick event runs when the console runs it.</summary>
    [Serializable]
    public class LunarConsoleLegacyAction
    {
        [SerializeField] string m_title = "";
        [SerializeField] UnityEvent m_onClick = new UnityEvent();
        [NonSerialized] CAction registered;

        public LunarConsoleLegacyAction() { }
        public LunarConsoleLegacyAction(string title) { m_title = title; }

        public string title { get { return m_title; } }
        public UnityEvent onClick { get { return m_onClick; } }

        /// <summary>Adds the action to the console's list once; a second call does nothing.</summary>
        public void Register()
        {
            if (registered != null) return;
            registered = CActionRegistry.Register(m_title, () => m_onClick?.Invoke());
        }

        public void Unregister()
        {
            if (registered == null) return;
            CActionRegistry.Unregister(registered);
            registered = null;
        }
    }
}
