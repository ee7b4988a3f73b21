/*
 * Stores console variables in insertion order and indexes them by Id for constant-time lookup.
 * Add, Remove and Clear update the list and the dictionary together so both hold the same set.
 * Enumeration and Count come from the list.
 */
using System.Collections.Generic;

namespace LunarConsolePlugin
{
    public class CVarList : IEnumerable<CVar>
    {
        private readonly List<CVar> m_variables;
        private readonly Dictionary<int, CVar> m_lookupById;

        public CVarList()
        {
            m_variables = new List<CVar>();
            m_lookupById = new Dictionary<int, CVar>();
        }

        public void Add(CVar variable)
        {
            m_variables.Add(variable);
            // Dictionary.Add throws ArgumentException when another variable already has this Id.
            m_lookupById.Add(variable.Id, variable);
        }

        public bool Remove(int id)
        {
            CVar variable;
            if (m_lookupById.TryGetValue(id, out variable))
            {
                m_lookupById.Remove(id);
                m_variables.Remove(variable);
                return true;
            }
            return false;
        }

        public CVar Find(int id)
        {
            CVar variable;
            return m_lookupById.TryGetValue(id, out variable) ? variable : null;
        }

        /// <summary>
        /// Name lookup is a linear scan that returns the first match in insertion order, or null.
        /// </summary>
        public CVar Find(string name)
        {
            foreach (CVar variable in m_variables)
            {
                if(variable.Name == name)
                {
                    return variable;
                }                
            }
            return null;
        }

        public void Clear()
        {
            m_variables.Clear();
            m_lookupById.Clear();
        }

        /// <summary>
        /// Yields in insertion order; changing the list while enumerating makes the enumerator
        /// throw.
        /// </summary>
        public IEnumerator<CVar> GetEnumerator()
        {
            return m_variables.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_variables.GetEnumerator();
        }

        public int Count
        {
            get { return m_variables.Count; }
        }
    }
}
