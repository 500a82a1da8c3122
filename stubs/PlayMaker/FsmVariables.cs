// Stand-in for PlayMaker's FsmVariables: variables by name; a missing name makes a new variable.
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
    public class FsmVariables
    {
        private readonly Dictionary<string, NamedVariable> m_variables = new Dictionary<string, NamedVariable>();

        public FsmGameObject FindFsmGameObject(string name)
        {
            return Find<FsmGameObject>(name);
        }

        public FsmInt FindFsmInt(string name)
        {
            return Find<FsmInt>(name);
        }

        public FsmBool FindFsmBool(string name)
        {
            return Find<FsmBool>(name);
        }

        public FsmVector2 FindFsmVector2(string name)
        {
            return Find<FsmVector2>(name);
        }

        private T Find<T>(string name) where T : NamedVariable, new()
        {
            NamedVariable variable;
            if (m_variables.TryGetValue(name, out variable) && variable is T)
            {
                return (T)variable;
            }
            // Unlike PlayMaker, which returns null, an unknown or differently typed name gets a
            // new variable that replaces the old one.
            T created = new T { Name = name };
            m_variables[name] = created;
            return created;
        }
    }
}
