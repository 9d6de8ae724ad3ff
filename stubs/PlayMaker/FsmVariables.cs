// Stand-in for the PlayMaker variable types (HutongGames.PlayMaker.NamedVariable, FsmString, FsmInt...): named values shared by reference.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public abstract class NamedVariable
    {
        public string name;
        public bool useVariable;

        protected NamedVariable()
        {
        }

        protected NamedVariable(string name)
        {
            this.name = name;
            useVariable = !string.IsNullOrEmpty(name);
        }

        public string Name
        {
            get => name;
            set => name = value;
        }

        public bool UseVariable
        {
            get => useVariable;
            set => useVariable = value;
        }

        public abstract object RawValue { get; }

        public override string ToString()
        {
            return RawValue?.ToString() ?? "";
        }
    }

    [Serializable]
    public class FsmString : NamedVariable
    {
        public string value = "";

        public FsmString()
        {
        }

        public FsmString(string name) : base(name)
        {
        }

        public FsmString(FsmString source) : base(source?.name)
        {
            value = source?.value;
        }

        public string Value
        {
            get => value;
            set => this.value = value;
        }

        public override object RawValue => value;

        public static implicit operator FsmString(string value)
        {
            return new FsmString {value = value};
        }
    }

    [Serializable]
    public class FsmInt : NamedVariable
    {
        public int value;

        public FsmInt()
        {
        }

        public FsmInt(string name) : base(name)
        {
        }

        public FsmInt(FsmInt source) : base(source?.name)
        {
            value = source?.value ?? 0;
        }

        public int Value
        {
            get => value;
            set => this.value = value;
        }

        public override object RawValue => value;

        public static implicit operator FsmInt(int value)
        {
            return new FsmInt {value = value};
        }
    }

    [Serializable]
    public class FsmFloat : NamedVariable
    {
        public float value;

        public FsmFloat()
        {
        }

        public FsmFloat(string name) : base(name)
        {
        }

        public FsmFloat(FsmFloat source) : base(source?.name)
        {
            value = source?.value ?? 0f;
        }

        public float Value
        {
            get => value;
            set => this.value = value;
        }

        public override object RawValue => value;

        public static implicit operator FsmFloat(float value)
        {
            return new FsmFloat {value = value};
        }
    }

    [Serializable]
    public class FsmBool : NamedVariable
    {
        public bool value;

        public FsmBool()
        {
        }

        public FsmBool(string name) : base(name)
        {
        }

        public FsmBool(FsmBool source) : base(source?.name)
        {
            value = source != null && source.value;
        }

        public bool Value
        {
            get => value;
            set => this.value = value;
        }

        public override object RawValue => value;

        public static implicit operator FsmBool(bool value)
        {
            return new FsmBool {value = value};
        }
    }

    [Serializable]
    public class FsmGameObject : NamedVariable
    {
        public GameObject value;

        public FsmGameObject()
        {
        }

        public FsmGameObject(string name) : base(name)
        {
        }

        public FsmGameObject(FsmGameObject source) : base(source?.name)
        {
            value = source?.value;
        }

        public GameObject Value
        {
            get => value;
            set => this.value = value;
        }

        public override object RawValue => value;

        public static implicit operator FsmGameObject(GameObject value)
        {
            return new FsmGameObject {value = value};
        }
    }

    /// <summary>An enum value; its type is given by the field's [ObjectType] in the editor.</summary>
    [Serializable]
    public class FsmEnum : NamedVariable
    {
        [NonSerialized] private Enum _value;

        public FsmEnum()
        {
        }

        public FsmEnum(string name) : base(name)
        {
        }

        public FsmEnum(string name, Enum value) : base(name)
        {
            _value = value;
        }

        public Enum Value
        {
            get => _value;
            set => _value = value;
        }

        public override object RawValue => _value;
    }

    [Serializable]
    public class FsmArray : NamedVariable
    {
        [NonSerialized] private object[] _values = new object[0];

        public FsmArray()
        {
        }

        public FsmArray(string name) : base(name)
        {
        }

        public object[] Values
        {
            get => _values;
            set => _values = value ?? new object[0];
        }

        public int Length => _values.Length;

        public override object RawValue => _values;
    }

    /// <summary>
    /// The FSM's own variables, looked up by name. An action field bound to one holds the same
    /// object, so both see the same value.
    /// </summary>
    [Serializable]
    public class FsmVariables
    {
        [NonSerialized] private List<NamedVariable> _variables = new List<NamedVariable>();

        private List<NamedVariable> List => _variables ?? (_variables = new List<NamedVariable>());

        /// <summary>Stand-in building call: adds (or replaces by name) a variable.</summary>
        public T AddVariable<T>(T variable) where T : NamedVariable
        {
            List.RemoveAll(v => v.Name == variable.Name);
            variable.UseVariable = true;
            List.Add(variable);
            return variable;
        }

        public NamedVariable GetVariable(string name)
        {
            return List.Find(v => v.Name == name);
        }

        public FsmString GetFsmString(string name) => Get<FsmString>(name);
        public FsmInt GetFsmInt(string name) => Get<FsmInt>(name);
        public FsmFloat GetFsmFloat(string name) => Get<FsmFloat>(name);
        public FsmBool GetFsmBool(string name) => Get<FsmBool>(name);
        public FsmGameObject GetFsmGameObject(string name) => Get<FsmGameObject>(name);

        private T Get<T>(string name) where T : NamedVariable, new()
        {
            if (GetVariable(name) is T found)
                return found;
            // PlayMaker answers an unknown name with a fresh unnamed variable rather than null.
            return new T {Name = name};
        }
    }
}
