// Stand-in for Unity's Animator and legacy Animation: they keep parameters, the current state and play times; an animator enters the states a host gives it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;

        public float normalizedTime { get; internal set; }

        // The controller is an engine asset that is not here, so it holds no states: until the game
        // plays a state by name, the animator counts as being in whichever state is asked for.
        public bool IsName(string name)
        {
            return m_Name == null || m_Name == name || name.EndsWith("." + m_Name);
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        readonly HashSet<string> m_Triggers = new HashSet<string>();
        string m_State;
        float m_StateStart;

        public float speed { get; set; } = 1f;

        // States that a host gives the controller (its asset is not here): each is entered when its bool parameter takes its value.
        List<(string Name, string Parameter, bool Value, StateMachineBehaviour Behaviour)> m_States = new List<(string, string, bool, StateMachineBehaviour)>();

        public void SetBool(string name, bool value)
        {
            m_Params[name] = value;
            foreach (var state in m_States)
            {
                if (state.Parameter == name && state.Value == value && state.Name != m_State)
                {
                    Play(state.Name);
                    state.Behaviour.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
                }
            }
        }

        public bool GetBool(string name) => m_Params.TryGetValue(name, out object v) && v is bool b && b;
        public void SetInteger(string name, int value) => m_Params[name] = value;
        public int GetInteger(string name) => m_Params.TryGetValue(name, out object v) && v is int i ? i : 0;
        public void SetFloat(string name, float value) => m_Params[name] = value;
        public void SetTrigger(string name) => m_Triggers.Add(name);
        public void ResetTrigger(string name) => m_Triggers.Remove(name);

        public void AddState(string stateName, string parameter, bool value, StateMachineBehaviour behaviour)
        {
            m_States.Add((stateName, parameter, value, behaviour));
        }

        public void Play(string stateName)
        {
            m_State = stateName;
            m_StateStart = Time.time;
        }

        public void CrossFade(string stateName, float transitionDuration)
        {
            Play(stateName);
        }

        // A state lasts one second: normalizedTime counts played lengths since the last Play/CrossFade.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_Name = m_State, normalizedTime = (Time.time - m_StateStart) * speed };
        }
    }

    public sealed class AnimationState
    {
        public string name { get; internal set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float length => 1f;

        public float normalizedTime
        {
            get { return time / length; }
            set { time = value * length; }
        }
    }

    public sealed class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        float m_PlayEnd = -1f;

        public AnimationClip clip { get; set; }

        public AnimationState this[string name]
        {
            get
            {
                if (!m_States.TryGetValue(name, out AnimationState state))
                {
                    state = new AnimationState { name = name };
                    m_States[name] = state;
                }
                return state;
            }
        }

        public bool isPlaying => Time.time < m_PlayEnd;

        public bool Play()
        {
            return Play(clip != null ? clip.name : "");
        }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            m_PlayEnd = Time.time + state.length / (state.speed == 0f ? 1f : System.Math.Abs(state.speed));
            return true;
        }

        public void Stop()
        {
            m_PlayEnd = -1f;
            Rewind();
        }

        public void Rewind()
        {
            foreach (AnimationState s in m_States.Values)
            {
                s.time = 0f;
            }
        }

        public void Sample()
        {
        }
    }
}
