// Stand-in for UnityEngine's animation types (plain engine stand-in: Animator keeps parameters, layer weights and the state last played, whose time runs while it is enabled; legacy Animation plays clips for their length; clip events reach the object's scripts; nothing is posed or drawn).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

    /// <summary>A parameter declared by an animator controller.</summary>
    public class AnimatorControllerParameter
    {
        public string name { get; set; } = "";
        public int nameHash { get { return Animator.StringToHash(name); } }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    /// <summary>What an Animator layer is playing: the state's hashes and its time.</summary>
    public struct AnimatorStateInfo
    {
        internal int m_FullPath;
        internal int m_Name;
        internal float m_NormalizedTime;

        public int fullPathHash { get { return m_FullPath; } }
        public float normalizedTime { get { return m_NormalizedTime; } }

        /// <summary>True for the state's name or its full path ("Layer.State").</summary>
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_Name;
        }
    }

    /// <summary>
    /// The controller an Animator runs: its layers, parameters and states. Unity builds it in the editor; here the host
    /// builds it with AddParameter and AddState.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        /// <summary>A state of a layer: the clip it plays, its speed, the behaviours it runs and the state it goes to when it ends.</summary>
        public sealed class State
        {
            public string name;
            public AnimationClip motion;
            public float speed = 1f;
            /// <summary>When set, the layer goes to this state once this one has played to its end (an exit-time transition).</summary>
            public string exitTo;
            public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
            internal readonly List<KeyValuePair<string, string>> transitions = new List<KeyValuePair<string, string>>();
            internal readonly List<bool> whenSet = new List<bool>();

            /// <summary>
            /// A transition to the state _to taken as soon as the bool or trigger _parameter is set (a trigger is consumed),
            /// a float one is above 0.1 or an int one above 0; with _whenSet false, as soon as the bool is clear, the float at most 0.1 or the int at most 0.
            /// </summary>
            public void AddTransition(string _to, string _parameter, bool _whenSet = true)
            {
                transitions.Add(new KeyValuePair<string, string>(_to, _parameter));
                whenSet.Add(_whenSet);
            }

            internal float length { get { return motion != null && motion.length > 0f ? motion.length : 1f; } }
            internal bool loop { get { return motion != null && motion.isLooping; } }
        }

        internal sealed class Layer
        {
            public string name;
            public float defaultWeight;
            public readonly List<State> states = new List<State>();
        }

        internal readonly List<Layer> layers = new List<Layer> { new Layer { name = "Base Layer", defaultWeight = 1f } };
        internal readonly List<AnimatorControllerParameter> parameterList = new List<AnimatorControllerParameter>();

        /// <summary>The clips its states play.</summary>
        public AnimationClip[] animationClips { get { return layers.SelectMany(l => l.states).Where(s => s.motion != null).Select(s => s.motion).ToArray(); } }

        public AnimatorControllerParameter AddParameter(string name, AnimatorControllerParameterType type)
        {
            var parameter = new AnimatorControllerParameter { name = name, type = type };
            parameterList.Add(parameter);
            return parameter;
        }

        /// <summary>Adds a layer (weight 0 until set) and gives its index.</summary>
        public int AddLayer(string name)
        {
            layers.Add(new Layer { name = name });
            return layers.Count - 1;
        }

        /// <summary>Adds a state to a layer; the first state of a layer is the one it starts in.</summary>
        public State AddState(string name, AnimationClip motion = null, int layer = 0)
        {
            var state = new State { name = name, motion = motion };
            layers[layer].states.Add(state);
            return state;
        }

        internal State FindState(int layer, int hash)
        {
            Layer l = layers[layer];
            foreach (State s in l.states)
                if (Animator.StringToHash(s.name) == hash || Animator.StringToHash(l.name + "." + s.name) == hash) return s;
            return null;
        }
    }

    /// <summary>A script that runs while an animator state is entered, playing and left.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// Plays the states of its controller: keeps the parameters by name and hash, the layer weights and, per layer, the
    /// state last played with its time, which advances by the scaled frame time times speed while the Animator is
    /// enabled. State behaviours get OnStateEnter/Update/Exit and clip events reach the object's scripts during the
    /// Animator's update, which runs once a frame after the scripts' Update.
    /// </summary>
    public class Animator : Behaviour
    {
        sealed class LayerRun
        {
            public RuntimeAnimatorController.State state;
            public int shortHash;
            public int fullHash;
            public double time;
            public float weight;
            public RuntimeAnimatorController.State entered;
            public int enteredHash;
            public bool entering;
        }

        RuntimeAnimatorController controller;
        AnimatorControllerParameter[] boundParameters = new AnimatorControllerParameter[0];
        float[] floatValues = new float[0];
        int[] intValues = new int[0];
        LayerRun[] runs = new LayerRun[0];
        Dictionary<RuntimeAnimatorController.State, List<StateMachineBehaviour>> behaviourInstances = new Dictionary<RuntimeAnimatorController.State, List<StateMachineBehaviour>>();
        bool bound;
        bool needsRebind;
        int owner;
        int tickGeneration;

        public float speed { get; set; } = 1f;
        public AnimatorCullingMode cullingMode { get; set; }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                if (ReferenceEquals(controller, value)) return;
                controller = value;
                Rebind();
            }
        }

        #region Hashes
        static readonly uint[] crcTable = BuildCrcTable();

        static uint[] BuildCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }

        /// <summary>The CRC-32 of the name's UTF-8 bytes.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return unchecked((int)(crc ^ 0xFFFFFFFFu));
        }
        #endregion

        #region Binding
        /// <summary>Resets parameters to their defaults and every layer to its first state (on enable after a disable, as Unity does).</summary>
        void Rebind()
        {
            owner = GetInstanceID();
            bound = true;
            needsRebind = false;
            behaviourInstances = new Dictionary<RuntimeAnimatorController.State, List<StateMachineBehaviour>>();
            if (controller == null)
            {
                boundParameters = new AnimatorControllerParameter[0];
                floatValues = new float[0];
                intValues = new int[0];
                runs = new LayerRun[0];
                return;
            }
            boundParameters = controller.parameterList.ToArray();
            floatValues = boundParameters.Select(p => p.defaultFloat).ToArray();
            intValues = boundParameters.Select(p => p.type == AnimatorControllerParameterType.Int ? p.defaultInt : p.defaultBool ? 1 : 0).ToArray();
            runs = new LayerRun[controller.layers.Count];
            for (int i = 0; i < runs.Length; i++)
            {
                runs[i] = new LayerRun { weight = controller.layers[i].defaultWeight };
                RuntimeAnimatorController.State first = controller.layers[i].states.FirstOrDefault();
                if (first != null) Enter(i, first, StringToHash(first.name), 0f);
            }
        }

        /// <summary>Binds the controller on first use; a copy made by Instantiate starts from the defaults as in Unity.</summary>
        void Own()
        {
            if (!bound || owner != GetInstanceID()) Rebind();
        }

        internal override void OnBecameEnabled()
        {
            if (needsRebind) Rebind(); else Own();
            int generation = ++tickGeneration;
            EngineLoop.Schedule(Time.time, () => Tick(generation));
        }

        internal override void OnBecameDisabled()
        {
            tickGeneration++;
            needsRebind = true;
        }

        void Tick(int generation)
        {
            if (generation != tickGeneration || !IsAlive(this) || !isActiveAndEnabled) return;
            Advance(Time.deltaTime);
            EngineLoop.Schedule(Time.time, () => Tick(generation));
        }
        #endregion

        #region Parameters
        public AnimatorControllerParameter[] parameters
        {
            get
            {
                Own();
                return boundParameters.Select(p => new AnimatorControllerParameter
                {
                    name = p.name, type = p.type, defaultFloat = p.defaultFloat, defaultInt = p.defaultInt, defaultBool = p.defaultBool
                }).ToArray();
            }
        }

        public int parameterCount { get { Own(); return boundParameters.Length; } }

        int Find(int hash, AnimatorControllerParameterType type, bool set, string name = null)
        {
            Own();
            for (int i = 0; i < boundParameters.Length; i++)
            {
                if (boundParameters[i].nameHash != hash) continue;
                bool matches = boundParameters[i].type == type
                    || (type == AnimatorControllerParameterType.Bool && boundParameters[i].type == AnimatorControllerParameterType.Trigger && !set);
                if (matches) return i;
                Debug.LogWarning("Parameter type mismatch.");
                return -1;
            }
            Debug.LogWarning("Parameter '" + (name ?? "Hash " + hash) + "' does not exist.");
            return -1;
        }

        int Find(string name, AnimatorControllerParameterType type, bool set) { return Find(StringToHash(name), type, set, name); }

        public float GetFloat(string name) { int i = Find(name, AnimatorControllerParameterType.Float, false); return i < 0 ? 0f : floatValues[i]; }
        public float GetFloat(int id) { int i = Find(id, AnimatorControllerParameterType.Float, false); return i < 0 ? 0f : floatValues[i]; }
        public void SetFloat(string name, float value) { int i = Find(name, AnimatorControllerParameterType.Float, true); if (i >= 0) floatValues[i] = value; }
        public void SetFloat(int id, float value) { int i = Find(id, AnimatorControllerParameterType.Float, true); if (i >= 0) floatValues[i] = value; }

        public int GetInteger(string name) { int i = Find(name, AnimatorControllerParameterType.Int, false); return i < 0 ? 0 : intValues[i]; }
        public int GetInteger(int id) { int i = Find(id, AnimatorControllerParameterType.Int, false); return i < 0 ? 0 : intValues[i]; }
        public void SetInteger(string name, int value) { int i = Find(name, AnimatorControllerParameterType.Int, true); if (i >= 0) intValues[i] = value; }
        public void SetInteger(int id, int value) { int i = Find(id, AnimatorControllerParameterType.Int, true); if (i >= 0) intValues[i] = value; }

        public bool GetBool(string name) { int i = Find(name, AnimatorControllerParameterType.Bool, false); return i >= 0 && intValues[i] != 0; }
        public bool GetBool(int id) { int i = Find(id, AnimatorControllerParameterType.Bool, false); return i >= 0 && intValues[i] != 0; }
        public void SetBool(string name, bool value) { int i = Find(name, AnimatorControllerParameterType.Bool, true); if (i >= 0) intValues[i] = value ? 1 : 0; }
        public void SetBool(int id, bool value) { int i = Find(id, AnimatorControllerParameterType.Bool, true); if (i >= 0) intValues[i] = value ? 1 : 0; }

        /// <summary>Sets the trigger; it stays set until a transition consumes it or ResetTrigger.</summary>
        public void SetTrigger(string name) { int i = Find(name, AnimatorControllerParameterType.Trigger, true); if (i >= 0) intValues[i] = 1; }
        public void ResetTrigger(string name) { int i = Find(name, AnimatorControllerParameterType.Trigger, true); if (i >= 0) intValues[i] = 0; }
        #endregion

        #region Layers
        public int layerCount { get { return controller == null ? 0 : controller.layers.Count; } }

        public int GetLayerIndex(string layerName)
        {
            if (controller == null) return -1;
            return controller.layers.FindIndex(l => l.name == layerName);
        }

        public float GetLayerWeight(int layerIndex)
        {
            Own();
            return ValidLayer(layerIndex) ? runs[layerIndex].weight : 0f;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            Own();
            if (ValidLayer(layerIndex)) runs[layerIndex].weight = weight;
        }

        bool ValidLayer(int layerIndex)
        {
            if (layerIndex >= 0 && layerIndex < runs.Length) return true;
            Debug.LogError("Invalid Layer Index '" + layerIndex + "'");
            return false;
        }
        #endregion

        #region States
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Own();
            if (!ValidLayer(layerIndex)) return default(AnimatorStateInfo);
            return Info(layerIndex, runs[layerIndex]);
        }

        AnimatorStateInfo Info(int layerIndex, LayerRun run)
        {
            float length = run.state != null ? run.state.length : 1f;
            return new AnimatorStateInfo
            {
                m_FullPath = run.fullHash,
                m_Name = run.shortHash,
                m_NormalizedTime = (float)(run.time / length)
            };
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { GoTo(stateNameHash, layer, normalizedTime, false); }
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity) { GoTo(StringToHash(stateName), layer, fixedTime, true); }

        /// <summary>Goes to the state at once (the blend is not modelled).</summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            GoTo(StringToHash(stateName), layer, float.IsNegativeInfinity(normalizedTimeOffset) ? 0f : normalizedTimeOffset, false);
        }

        /// <summary>
        /// Records the state as the layer's current one. A state the controller does not declare is still recorded, by
        /// its hash, with a length of one second. Layer -1 picks the first layer that declares the state (else the base
        /// layer). A time of -Infinity keeps the time of a state that is already playing and starts others at 0.
        /// </summary>
        void GoTo(int hash, int layer, float timeValue, bool fixedTime)
        {
            Own();
            if (controller == null)
            {
                Debug.LogWarning("Animator is not playing an AnimatorController");
                return;
            }
            RuntimeAnimatorController.State state = null;
            if (layer < 0)
            {
                layer = 0;
                for (int i = 0; i < runs.Length && state == null; i++)
                {
                    state = controller.FindState(i, hash);
                    if (state != null) layer = i;
                }
            }
            else
            {
                if (!ValidLayer(layer)) return;
                state = controller.FindState(layer, hash);
            }
            LayerRun run = runs[layer];
            bool same = run.shortHash == hash || run.fullHash == hash;
            if (float.IsNegativeInfinity(timeValue))
            {
                if (same) return;
                timeValue = 0f;
            }
            float length = state != null ? state.length : 1f;
            Enter(layer, state, hash, fixedTime ? timeValue : timeValue * length);
        }

        void Enter(int layer, RuntimeAnimatorController.State state, int hash, float time)
        {
            LayerRun run = runs[layer];
            string layerName = controller.layers[layer].name;
            if (state != null)
            {
                run.shortHash = StringToHash(state.name);
                run.fullHash = StringToHash(layerName + "." + state.name);
            }
            else
            {
                run.shortHash = hash;
                run.fullHash = hash;
            }
            run.state = state;
            run.time = time;
            run.entering = true;
        }
        #endregion

        #region Update
        List<StateMachineBehaviour> BehavioursOf(RuntimeAnimatorController.State state)
        {
            if (state == null || state.behaviours.Count == 0) return null;
            if (!behaviourInstances.TryGetValue(state, out List<StateMachineBehaviour> list))
            {
                list = state.behaviours.Select(b => b == null || b.GetType().IsDefined(typeof(SharedBetweenAnimatorsAttribute), true) ? b : Instantiate(b)).ToList();
                behaviourInstances[state] = list;
            }
            return list;
        }

        void CallBehaviours(RuntimeAnimatorController.State state, int layer, AnimatorStateInfo info, Action<StateMachineBehaviour, AnimatorStateInfo> call)
        {
            List<StateMachineBehaviour> list = BehavioursOf(state);
            if (list == null) return;
            foreach (StateMachineBehaviour b in list.ToArray())
            {
                if (b == null) continue;
                try { call(b, info); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        /// <summary>The first transition of the state whose condition holds: the layer goes to its state, a trigger is reset.</summary>
        bool TakeTransition(int layer, RuntimeAnimatorController.State state)
        {
            if (state == null) return false;
            for (int n = 0; n < state.transitions.Count; n++)
            {
                KeyValuePair<string, string> t = state.transitions[n];
                int i = Array.FindIndex(boundParameters, p => p.name == t.Value);
                if (i < 0 || (boundParameters[i].type == AnimatorControllerParameterType.Float ? floatValues[i] > 0.1f : intValues[i] > 0) != state.whenSet[n]) continue;
                if (boundParameters[i].type == AnimatorControllerParameterType.Trigger) intValues[i] = 0;
                Enter(layer, controller.FindState(layer, StringToHash(t.Key)), StringToHash(t.Key), 0f);
                return true;
            }
            return false;
        }

        /// <summary>One evaluation of the controller: entries and exits, condition transitions, time, clip events, OnStateUpdate, exit-time moves.</summary>
        void Advance(float deltaTime)
        {
            Own();
            if (controller == null) return;
            float step = deltaTime * speed;
            for (int layer = 0; layer < runs.Length; layer++)
            {
                LayerRun run = runs[layer];
                if (run.entering)
                {
                    run.entering = false;
                    if (run.entered != null || run.enteredHash != 0)
                    {
                        var exitInfo = new AnimatorStateInfo { m_Name = run.enteredHash, m_FullPath = run.enteredHash };
                        int l = layer;
                        CallBehaviours(run.entered, layer, exitInfo, (b, info) => b.OnStateExit(this, info, l));
                    }
                    run.entered = run.state;
                    run.enteredHash = run.shortHash;
                    int enterLayer = layer;
                    CallBehaviours(run.state, layer, Info(layer, run), (b, info) => b.OnStateEnter(this, info, enterLayer));
                    if (!IsAlive(this) || !isActiveAndEnabled) return;
                    if (run.entering) continue;
                }
                if (TakeTransition(layer, run.state)) continue;

                RuntimeAnimatorController.State state = run.state;
                float length = state != null ? state.length : 1f;
                double before = run.time;
                run.time += step * (state != null ? state.speed : 1f);
                if (state != null && state.motion != null && (layer == 0 || run.weight > 0f))
                    AnimationEventDispatcher.FireBetween(gameObject, state.motion, (float)before, (float)run.time, state.loop);
                if (!IsAlive(this) || run.entering) continue;

                int updateLayer = layer;
                CallBehaviours(state, layer, Info(layer, run), (b, info) => b.OnStateUpdate(this, info, updateLayer));
                if (!IsAlive(this) || run.entering) continue;

                if (state != null && !string.IsNullOrEmpty(state.exitTo) && run.time >= length)
                {
                    RuntimeAnimatorController.State next = controller.FindState(layer, StringToHash(state.exitTo));
                    Enter(layer, next, StringToHash(state.exitTo), 0f);
                }
            }
        }
        #endregion
    }

    /// <summary>A call that a clip makes to the scripts of its object when its time passes.</summary>
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName = "";
        public string stringParameter = "";
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;

        internal AnimationEvent Copy()
        {
            return new AnimationEvent
            {
                time = time, functionName = functionName, stringParameter = stringParameter, floatParameter = floatParameter,
                intParameter = intParameter, objectReferenceParameter = objectReferenceParameter
            };
        }
    }

    /// <summary>
    /// A clip: a name, a length in seconds, a wrap mode and its events. Unity computes the length from the curves; here
    /// whoever makes the clip sets it.
    /// </summary>
    public class AnimationClip : Object
    {
        [SerializeField] float clipLength;
        [SerializeField] List<AnimationEvent> eventList = new List<AnimationEvent>();

        public float length { get { return clipLength; } set { clipLength = Math.Max(0f, value); } }
        public WrapMode wrapMode { get; set; }
        public bool isLooping { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }

        /// <summary>Adds a copy of the event (later changes to the caller's event do not reach the clip).</summary>
        public void AddEvent(AnimationEvent evt)
        {
            if (evt == null) throw new ArgumentNullException(nameof(evt));
            AnimationEvent copy = evt.Copy();
            int index = eventList.FindLastIndex(e => e.time <= copy.time) + 1;
            eventList.Insert(index, copy);
        }

        internal List<AnimationEvent> EventList { get { return eventList; } }
    }

    /// <summary>Sends clip events to the MonoBehaviours of an object, passing the parameter the receiving method takes.</summary>
    internal static class AnimationEventDispatcher
    {
        /// <summary>Fires the clip's events whose time lies in (from, to]; a looping clip wraps around its length.</summary>
        internal static void FireBetween(GameObject target, AnimationClip clip, float from, float to, bool loop)
        {
            List<AnimationEvent> events = clip.EventList;
            if (events.Count == 0 || to <= from) return;
            float length = clip.length;
            if (!loop || length <= 0f)
            {
                foreach (AnimationEvent e in events.ToArray())
                    if ((e.time > from || (from == 0f && e.time == 0f)) && e.time <= to) Fire(target, e.Copy(), clip);
                return;
            }
            int cycle = (int)Math.Floor(from / length);
            int lastCycle = (int)Math.Floor(to / length);
            for (int c = cycle; c <= lastCycle && c - cycle < 1000; c++)
            {
                float start = c * length;
                foreach (AnimationEvent e in events.ToArray())
                {
                    float at = start + e.time;
                    if ((at > from || (from == 0f && at == 0f)) && at <= to) Fire(target, e.Copy(), clip);
                }
            }
        }

        internal static void Fire(GameObject target, AnimationEvent evt, AnimationClip clip)
        {
            if (!Object.IsAlive(target) || string.IsNullOrEmpty(evt.functionName)) return;
            bool received = false;
            foreach (Component c in target.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !Object.IsAlive(mb)) continue;
                MethodInfo method = MonoBehaviour.FindMethod(c.GetType(), evt.functionName);
                if (method == null) continue;
                received = true;
                ParameterInfo[] parameters = method.GetParameters();
                object[] args = parameters.Length == 0 ? null : new[] { Argument(parameters[0].ParameterType, evt) };
                try
                {
                    object result = method.Invoke(mb, args);
                    if (result is IEnumerator routine && mb.isActiveAndEnabled) mb.StartCoroutine(routine);
                }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                catch (ArgumentException e) { Debug.LogException(e); }
            }
            if (!received)
                Debug.LogError("AnimationEvent '" + evt.functionName + "' on animation '" + clip.name + "' has no receiver! Are you missing a component?");
        }

        static object Argument(Type type, AnimationEvent evt)
        {
            if (type == typeof(AnimationEvent)) return evt;
            if (type == typeof(string)) return evt.stringParameter;
            if (type == typeof(float)) return evt.floatParameter;
            if (type == typeof(int)) return evt.intParameter;
            if (type == typeof(bool)) return evt.intParameter != 0;
            if (type.IsEnum)
            {
                if (!string.IsNullOrEmpty(evt.stringParameter) && Enum.IsDefined(type, evt.stringParameter)) return Enum.Parse(type, evt.stringParameter);
                return Enum.ToObject(type, evt.intParameter);
            }
            if (typeof(Object).IsAssignableFrom(type)) return type.IsInstanceOfType(evt.objectReferenceParameter) ? evt.objectReferenceParameter : null;
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }

    /// <summary>A clip as the legacy Animation component plays it: time, speed, weight, wrap mode.</summary>
    public sealed class AnimationState
    {
        internal readonly Animation owner;
        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            this.owner = owner;
            this.clip = clip;
            this.name = name;
        }

        internal AnimationClip clip { get; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        internal float speed { get; set; } = 1f;
        public float time { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        internal AnimationState CopyFor(Animation newOwner)
        {
            return new AnimationState(newOwner, clip, name) { enabled = enabled, weight = weight, speed = speed, time = time, wrapMode = wrapMode };
        }
    }

    /// <summary>
    /// The legacy Animation component: plays its clips by name for their length (scaled time), looping by wrap mode,
    /// firing their events; plays its default clip when enabled if playAutomatically is set.
    /// </summary>
    public class Animation : Behaviour, IEnumerable
    {
        [SerializeField] AnimationClip defaultClip;
        [SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
        List<AnimationState> states = new List<AnimationState>();
        int owner;
        int tickGeneration;

        public bool playAutomatically { get; set; } = true;

        public AnimationClip clip
        {
            get { return defaultClip; }
            set
            {
                defaultClip = value;
                if (value != null && GetState(value.name) == null) AddClip(value, value.name);
            }
        }

        /// <summary>Makes the states this component's own: a copy made by Instantiate stops sharing its original's states.</summary>
        List<AnimationState> States()
        {
            if (owner != GetInstanceID())
            {
                owner = GetInstanceID();
                states = states.Select(s => s.CopyFor(this)).ToList();
                foreach (AnimationClip c in clips)
                    if (c != null && !states.Any(s => s.clip == c)) states.Add(NewState(c, c.name));
                if (defaultClip != null && !states.Any(s => s.name == defaultClip.name)) states.Add(NewState(defaultClip, defaultClip.name));
            }
            return states;
        }

        AnimationState NewState(AnimationClip c, string stateName)
        {
            return new AnimationState(this, c, stateName) { wrapMode = c.wrapMode };
        }

        AnimationState GetState(string stateName) { return States().FirstOrDefault(s => s.name == stateName); }

        public AnimationState this[string name] { get { return GetState(name); } }

        public IEnumerator GetEnumerator() { return States().ToList().GetEnumerator(); }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            List<AnimationState> list = States();
            list.RemoveAll(s => s.name == newName);
            list.Add(NewState(clip, newName));
            if (!clips.Contains(clip)) clips.Add(clip);
        }

        public AnimationClip GetClip(string name) { return GetState(name)?.clip; }

        public bool isPlaying { get { return States().Any(s => s.enabled); } }

        public bool IsPlaying(string name)
        {
            AnimationState state = GetState(name);
            return state != null && state.enabled;
        }

        public bool Play() { return defaultClip != null && Play(defaultClip.name); }

        /// <summary>Stops the other clips and plays this one; one already playing keeps its time.</summary>
        public bool Play(string animation)
        {
            AnimationState state = GetState(animation);
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState other in States()) if (other != state && other.enabled) StopState(other);
            if (!state.enabled)
            {
                state.enabled = true;
                state.weight = 1f;
            }
            return true;
        }

        public void Stop() { foreach (AnimationState s in States()) StopState(s); }

        static void StopState(AnimationState state)
        {
            state.enabled = false;
            state.weight = 0f;
            state.time = 0f;
        }

        /// <summary>Poses the object at the current times; nothing is posed here.</summary>
        public void Sample() { }

        internal override void OnBecameEnabled()
        {
            int generation = ++tickGeneration;
            EngineLoop.Schedule(Time.time, () => Tick(generation));
            if (playAutomatically && defaultClip != null) Play();
        }

        internal override void OnBecameDisabled()
        {
            tickGeneration++;
            Stop();
        }

        void Tick(int generation)
        {
            if (generation != tickGeneration || !IsAlive(this) || !isActiveAndEnabled) return;
            Advance(Time.deltaTime);
            EngineLoop.Schedule(Time.time, () => Tick(generation));
        }

        /// <summary>Moves the playing clips on by the frame time, firing their events; a clip that does not loop stops at its end.</summary>
        void Advance(float deltaTime)
        {
            foreach (AnimationState state in States().ToArray())
            {
                if (!state.enabled) continue;
                float from = state.time;
                float to = from + deltaTime * state.speed;
                state.time = to;
                float length = state.length;
                WrapMode mode = state.wrapMode == WrapMode.Default ? (state.clip != null ? state.clip.wrapMode : WrapMode.Default) : state.wrapMode;
                bool loops = mode == WrapMode.Loop || mode == WrapMode.PingPong;
                if (state.clip != null)
                    AnimationEventDispatcher.FireBetween(gameObject, state.clip, from, loops ? to : Math.Min(to, length), loops);
                if (!IsAlive(this)) return;
                if (!state.enabled) continue;
                if (!loops && to >= length && mode != WrapMode.ClampForever) StopState(state);
            }
        }
    }
}
