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

    /// <summary>A variable holding one serialized value of type T.</summary>
    [Serializable]
    public abstract class NamedVariable<T> : NamedVariable
    {
        public T value;

        protected NamedVariable()
        {
        }

        protected NamedVariable(string name) : base(name)
        {
        }

        public T Value
        {
            get => value;
            set => this.value = value;
        }

        public override object RawValue => value;
    }

    [Serializable]
    public class FsmString : NamedVariable<string>
    {
        public FsmString()
        {
            value = "";
        }

        public static implicit operator FsmString(string value)
        {
            return new FsmString {value = value};
        }
    }

    [Serializable]
    public class FsmInt : NamedVariable<int>
    {
        public static implicit operator FsmInt(int value)
        {
            return new FsmInt {value = value};
        }
    }

    [Serializable]
    public class FsmFloat : NamedVariable<float>
    {
        public FsmFloat()
        {
        }

        public FsmFloat(FsmFloat source) : base(source?.name)
        {
            value = source?.value ?? 0f;
        }

        public static implicit operator FsmFloat(float value)
        {
            return new FsmFloat {value = value};
        }
    }

    [Serializable]
    public class FsmBool : NamedVariable<bool>
    {
        public static implicit operator FsmBool(bool value)
        {
            return new FsmBool {value = value};
        }
    }

    [Serializable]
    public class FsmGameObject : NamedVariable<GameObject>
    {
        public static implicit operator FsmGameObject(GameObject value)
        {
            return new FsmGameObject {value = value};
        }
    }

    /// <summary>An enum value; its type is given by the field's [ObjectType] in the editor.</summary>
    [Serializable]
    public class FsmEnum : NamedVariable
    {
        /// <summary>
        /// The enum value is not serialized in this stub, unlike PlayMaker's FsmEnum, which saves
        /// the enum type and value with the variable.
        /// </summary>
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
        /// <summary>
        /// The values are not serialized in this stub, unlike PlayMaker's FsmArray, which saves its
        /// elements with the variable.
        /// </summary>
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
