/*
 * Creates states by ID and fills their [StateParameter] fields by reflection. Parameters live in
 * two maps: GameObjects from the inspector entries, loaded in Awake, and objects added through
 * BindObject. A field this factory cannot fill is tried in turn against each factory in
 * stateFactoryStack, which StateMachine sets from the parent machine's chain so nested machines
 * inherit outer bindings. Awake has to run before CreateStateForID, and the stack has to be set
 * before a lookup falls through to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

#pragma warning disable CS0067
namespace SelriLia
{
    public sealed class StateFactory : MonoBehaviour
    {
        [SerializeField]
        private StateEntry[] stateEntries;

        [SerializeField]
        private GameObject stateRoot;

        [SerializeField]
        private GameObjectParameter[] stateGameObjectParams;

        /// <summary>
        /// Parent factories, searched after this one with the nearest first; set by StateMachine.
        /// </summary>
        private StateFactory[] stateFactoryStack;

        private Dictionary<string, GameObject> gameObjectParams = new Dictionary<string, GameObject>();
        /// <summary>
        /// Filled only by BindObject; names must be unique.
        /// </summary>
        private Dictionary<string, object> objectParams = new Dictionary<string, object>();

        /// <summary>
        /// Example: a root with an empty stack returns [root]. A nested factory given that stack
        /// then returns [nested, root] to its own children.
        /// </summary>
        internal StateFactory[] GetCurrentStateFactoryStack()
        {
            var thisStack = new StateFactory[]
            {
                this
            };
            return thisStack.Concat(this.stateFactoryStack).ToArray();
        }

        internal void SetStateFactoryStack(StateFactory[] stateFactoryStack)
        {
            this.stateFactoryStack = stateFactoryStack;
        }

        /// <summary>
        /// Null objects and empty names are rejected with ArgumentException. The object is injected
        /// before it is stored, so it can receive names bound earlier but is not yet visible to
        /// others during its own PostBindInit.
        /// </summary>
        internal void BindObject(string name, object boundObject)
        {
            if (string.IsNullOrEmpty(name) || boundObject == null)
            {
                throw new ArgumentException("Null or empty parameters sent to StateFactory.BindObject");
            }
            InjectIntoNonStateObject(boundObject);
            // Dictionary.Add throws if the name is already bound.
            this.objectParams.Add(name, boundObject);
        }

        /// <summary>
        /// Also called by StateMachine for each of a state's injectable objects. PostBindInit runs
        /// only after every field has been tried, including the fallbacks to parent factories.
        /// </summary>
        internal void InjectIntoNonStateObject(object boundObject)
        {
            AssignParamsToNonStateObject(boundObject);
            if (typeof(IBindableObject).IsAssignableFrom(boundObject.GetType()))
            {
                ((IBindableObject)boundObject).PostBindInit();
            }
        }

        /// <summary>
        /// Tries one field against one factory's maps. A GameObject-typed field checks the
        /// GameObject map first and falls back to the object map. Any other field uses only the
        /// object map, and the value is assigned only if its runtime type fits the field. Every
        /// miss is logged, even when a parent factory fills the field later, so errors can appear
        /// for fields that end up set.
        /// </summary>
        private bool SetParam(string stateID, FieldInfo paramField, object assignableObject, Dictionary<string, GameObject> gameObjectParams, Dictionary<string, object> objectParams)
        {
            bool wasParamSet = false;
            var paramAttribute = (StateParameterAttribute)Attribute.GetCustomAttribute(paramField, typeof(StateParameterAttribute));
            
            if (paramField.FieldType == typeof(GameObject))
            {
                if (gameObjectParams.ContainsKey(paramAttribute.Name))
                {
                    wasParamSet = true;
                    paramField.SetValue(assignableObject, gameObjectParams[paramAttribute.Name]);
                }
                else
                {
                    Debug.LogErrorFormat("State {0} has GameObject parameter field {1}, but there is no parameter of that name available in the current factory!", stateID, paramAttribute.Name);
                }
            }

            if (!wasParamSet)
            {
                if (objectParams.ContainsKey(paramAttribute.Name))
                {
                    var paramValue = objectParams[paramAttribute.Name];
                    // Example: a Transform field bound to a name holding a StateMachine fails
                    // here, as TestParamState's wrongType does.
                    if (paramField.FieldType.IsAssignableFrom(paramValue.GetType()))
                    {
                        wasParamSet = true;                        
                        paramField.SetValue(assignableObject, paramValue);
                    }
                    else
                    {
                        // An empty stateID means a non-state object, and only this message prints
                        // it as "<not a state>".
                        Debug.LogErrorFormat("State {0} has object parameter field {1} of type {2}, but the parameter value is of type {3} in the current factory", string.IsNullOrEmpty(stateID) ? "<not a state>" : stateID, paramAttribute.Name, paramField.FieldType.ToString(), paramValue.GetType().ToString());
                    }
                }
                else
                {
                    Debug.LogErrorFormat("State {0} has object parameter field {1}, but there is no parameter of that name available in the current factory!", stateID, paramAttribute.Name);
                }     
            }

            return wasParamSet;
        }

        /// <summary>
        /// Uses the same two passes as CreateStateForID: first all fields against this factory,
        /// then each failed field through the parent stack.
        /// </summary>
        private void AssignParamsToNonStateObject(object assignableObject)
        {
            // Instance fields of any access level count (private ones of base classes are not seen).
            var paramFields = assignableObject.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(x => Attribute.GetCustomAttribute(x, typeof(StateParameterAttribute)) != null);

            var failedParams = new List<FieldInfo>();
            foreach (var paramField in paramFields)
            {
                var wasParamSet = SetParam(string.Empty, paramField, assignableObject, this.gameObjectParams, this.objectParams);

                if (!wasParamSet)
                {
                    failedParams.Add(paramField);
                }
            }

            foreach (var failedParam in failedParams)
            {
                AssignToParamFromStateFactoryStack(string.Empty, this.stateFactoryStack, failedParam, assignableObject);
            }
        }

        /// <summary>
        /// Recursive search that tries the first factory and recurses on the rest until one fills
        /// the field. When the stack runs out, the final error is logged only for non-state objects
        /// (empty stateID). A state's misses were already logged by SetParam, and the field keeps
        /// its default.
        /// </summary>
        private void AssignToParamFromStateFactoryStack(string stateID, IEnumerable<StateFactory> factoryStack, FieldInfo param, object assignableObject)
        {
            if (factoryStack.Count() == 0)
            {
                var paramAttribute = Attribute.GetCustomAttribute(param, typeof(StateParameterAttribute)) as StateParameterAttribute;
                if (string.IsNullOrEmpty(stateID))
                {
                    Debug.LogErrorFormat("Object {0} has a parameter field {1}, but its value could not be found in the state factory hierarchy.", assignableObject, paramAttribute.Name);
                }
                return;
            }

            var nextFactory = factoryStack.First();
            var wasParamSet = SetParam(stateID, param, assignableObject, nextFactory.gameObjectParams, nextFactory.objectParams);
            if (!wasParamSet)
            {
                AssignToParamFromStateFactoryStack(stateID, factoryStack.Skip(1), param, assignableObject);
            }
        }

        /// <summary>
        /// Returns null for an unknown ID. Each call builds a new instance, and StateMachine caches
        /// it.
        /// </summary>
        internal BaseState CreateStateForID(string id)
        {
            // If IDs repeat, the first matching entry wins.
            var stateEntry = this.stateEntries.Where(x => x.StateID == id).FirstOrDefault();
            if (stateEntry == null)
            {
                return null;
            }

            var state = stateEntry.CallConstructor(this.stateRoot);
            var paramFields = state.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(x => Attribute.GetCustomAttribute(x, typeof(StateParameterAttribute)) != null);        
            
            var failedParams = new List<FieldInfo>();
            foreach (var paramField in paramFields)
            {
                var wasParamSet = SetParam(id, paramField, state, this.gameObjectParams, this.objectParams);

                if (!wasParamSet)
                {
                    failedParams.Add(paramField);
                }
            }

            foreach (var failedParam in failedParams)
            {
                AssignToParamFromStateFactoryStack(id, this.stateFactoryStack, failedParam, state);
            }

            return state;
        }

        /// <summary>
        /// Invalid entries are logged and skipped, so they never get a constructor. Duplicate
        /// GameObject parameter names make Add throw.
        /// </summary>
        void Awake()
        {
            for (int i = 0; i < this.stateEntries.Length; i++)
            {
                var stateEntry = this.stateEntries[i];
                if (stateEntry.StateID == null || stateEntry.Prefab == null)
                {
                    Debug.LogErrorFormat("Invalid state entry found (index {0})", i);
                }
                else
                {
                    stateEntry.InitializeConstructor();
                }
            }

            for (int i = 0; i < this.stateGameObjectParams.Length; i++)
            {
                var param = this.stateGameObjectParams[i];
                if (string.IsNullOrEmpty(param.name) || param.value == null)
                {
                    Debug.LogError("Invalid state param entry at index " + i);
                }
                else
                {
                    this.gameObjectParams.Add(param.name, param.value);
                }

            }
        }

        /// <summary>
        /// Inspector row mapping a state ID to its prefab and an optional state class. The
        /// constructor is resolved once, in Awake.
        /// </summary>
        [Serializable]
        public class StateEntry
        {
            public string StateID;
            public GameObject Prefab;
            public string CustomClass;

            /// <summary>
            /// Stays null until InitializeConstructor succeeds.
            /// </summary>
            private ConstructorInfo constructor;

            public BaseState CallConstructor(GameObject stateRoot)
            {
                if (constructor == null)
                {
                    Debug.LogError("StateEntry without constructor has had its constructor called");
                    return null;
                }

                // The arguments match the (stateRoot, prefab, id) constructor that every state
                // class here declares.
                var state = (BaseState)constructor.Invoke(new object[] { stateRoot, Prefab, StateID });
                return state;
            }

            /// <summary>
            /// An empty CustomClass gives plain BaseState; a custom class is looked up inside the
            /// SelriLia namespace and must derive from BaseState.
            /// </summary>
            public void InitializeConstructor()
            {
                Type type = null;
                if (string.IsNullOrEmpty(CustomClass))
                {
                    type = typeof(BaseState);
                }
                else
                {
                    // With a namespace-qualified name, Type.GetType searches only the executing
                    // assembly and mscorlib. An unknown name gives null, which IsAssignableFrom
                    // rejects.
                    type = Type.GetType("SelriLia." + CustomClass);
                    // Verify that this is a valid subclass
                    if (!typeof(BaseState).IsAssignableFrom(type))
                    {
                        Debug.LogErrorFormat("Found state entry with custom class {0}, which is not a BaseState", CustomClass);
                        return;
                    }
                }
                // Gives null if the class lacks that exact public signature; CallConstructor then
                // logs and returns null.
                this.constructor = type.GetConstructor(new[] { typeof(GameObject), typeof(GameObject), typeof(string) });
            }
        }

        /// <summary>
        /// Inspector name/GameObject pair feeding gameObjectParams. Only GameObject-typed fields
        /// read from it.
        /// </summary>
        [Serializable]
        public class GameObjectParameter
        {
            public string name;
            public GameObject value;
        }
    }
}
