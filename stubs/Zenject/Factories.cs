// Stand-in for Zenject's factories (Zenject): IFactory<..., T> and PlaceholderFactory<..., T> with 0 to 6 parameters.
using System.Collections.Generic;

namespace Zenject
{
    public interface IFactory
    {
    }

    public interface IFactory<out TValue> : IFactory
    {
        TValue Create();
    }

    public interface IFactory<TParam1, TValue> : IFactory
    {
        TValue Create(TParam1 param1);
    }

    /// <summary>
    /// Unlike Zenject, this interface and the three- to six-parameter ones after it declare no
    /// Create, so code holding only one of these interface types cannot create anything; the
    /// PlaceholderFactory classes below still have their own Create.
    /// </summary>
    public interface IFactory<TParam1, TParam2, TValue> : IFactory
    {
    }

    public interface IFactory<TParam1, TParam2, TParam3, TValue> : IFactory
    {
    }

    public interface IFactory<TParam1, TParam2, TParam3, TParam4, TValue> : IFactory
    {
    }

    public interface IFactory<TParam1, TParam2, TParam3, TParam4, TParam5, TValue> : IFactory
    {
    }

    public interface IFactory<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TValue> : IFactory
    {
    }

    public interface IPlaceholderFactory : IFactory
    {
    }

    /// <summary>
    /// A factory bound with BindFactory: Create passes its arguments (matched by type) to whatever the
    /// binding's From* method says, e.g. the created object's constructor or inject members, the
    /// component of a new prefab, or the installer of a new sub-container.
    /// </summary>
    public abstract class PlaceholderFactoryBase<TValue> : IPlaceholderFactory
    {
        private FactorySource _source;

        [Inject]
        private void Construct([InjectOptional] FactorySource source)
        {
            _source = source;
        }

        protected TValue CreateInternal(List<TypeValuePair> args)
        {
            if (_source == null)
            {
                throw new ZenjectException("Factory '" + GetType().FullName + "' was not created through BindFactory.");
            }
            return (TValue)_source.Create(args);
        }
    }

    public class PlaceholderFactory<TValue> : PlaceholderFactoryBase<TValue>, IFactory<TValue>
    {
        public virtual TValue Create()
        {
            return CreateInternal(new List<TypeValuePair>());
        }
    }

    public class PlaceholderFactory<TParam1, TValue> : PlaceholderFactoryBase<TValue>, IFactory<TParam1, TValue>
    {
        public virtual TValue Create(TParam1 param1)
        {
            return CreateInternal(new List<TypeValuePair>
            {
                new TypeValuePair(typeof(TParam1), param1),
            });
        }
    }

    public class PlaceholderFactory<TParam1, TParam2, TValue> : PlaceholderFactoryBase<TValue>, IFactory<TParam1, TParam2, TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2)
        {
            return CreateInternal(new List<TypeValuePair>
            {
                new TypeValuePair(typeof(TParam1), param1),
                new TypeValuePair(typeof(TParam2), param2),
            });
        }
    }

    public class PlaceholderFactory<TParam1, TParam2, TParam3, TValue> : PlaceholderFactoryBase<TValue>, IFactory<TParam1, TParam2, TParam3, TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2, TParam3 param3)
        {
            return CreateInternal(new List<TypeValuePair>
            {
                new TypeValuePair(typeof(TParam1), param1),
                new TypeValuePair(typeof(TParam2), param2),
                new TypeValuePair(typeof(TParam3), param3),
            });
        }
    }

    public class PlaceholderFactory<TParam1, TParam2, TParam3, TParam4, TValue> : PlaceholderFactoryBase<TValue>, IFactory<TParam1, TParam2, TParam3, TParam4, TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4)
        {
            return CreateInternal(new List<TypeValuePair>
            {
                new TypeValuePair(typeof(TParam1), param1),
                new TypeValuePair(typeof(TParam2), param2),
                new TypeValuePair(typeof(TParam3), param3),
                new TypeValuePair(typeof(TParam4), param4),
            });
        }
    }

    public class PlaceholderFactory<TParam1, TParam2, TParam3, TParam4, TParam5, TValue> : PlaceholderFactoryBase<TValue>, IFactory<TParam1, TParam2, TParam3, TParam4, TParam5, TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4, TParam5 param5)
        {
            return CreateInternal(new List<TypeValuePair>
            {
                new TypeValuePair(typeof(TParam1), param1),
                new TypeValuePair(typeof(TParam2), param2),
                new TypeValuePair(typeof(TParam3), param3),
                new TypeValuePair(typeof(TParam4), param4),
                new TypeValuePair(typeof(TParam5), param5),
            });
        }
    }

    public class PlaceholderFactory<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TValue> : PlaceholderFactoryBase<TValue>, IFactory<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4, TParam5 param5, TParam6 param6)
        {
            return CreateInternal(new List<TypeValuePair>
            {
                new TypeValuePair(typeof(TParam1), param1),
                new TypeValuePair(typeof(TParam2), param2),
                new TypeValuePair(typeof(TParam3), param3),
                new TypeValuePair(typeof(TParam4), param4),
                new TypeValuePair(typeof(TParam5), param5),
                new TypeValuePair(typeof(TParam6), param6),
            });
        }
    }
}
