// Stand-in for the PlayMaker variable types (HutongGames.PlayMaker.NamedVariable, FsmString, FsmInt...): named values shared by reference.
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public abstract class NamedVariable
    {
        public string name;

        protected NamedVariable()
        {
        }

        protected NamedVariable(string name)
        {
            this.name = name;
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

        public object[] Values
        {
            get => _values;
            set => _values = value ?? new object[0];
        }

        public override object RawValue => _values;
    }
}
