// Stand-in for Zenject.LazyInject<T> (Zenject): a dependency resolved on first use of Value.
namespace Zenject
{
    /// <summary>
    /// Unlike Zenject's, this constructor does not check that the context's member type derives
    /// from T.
    /// </summary>
    public class LazyInject<T>
    {
        private readonly DiContainer _container;
        private readonly InjectContext _context;
        private bool _hasValue;
        private T _value;

        public LazyInject(DiContainer container, InjectContext context)
        {
            _container = container;
            _context = context;
        }

        public T Value
        {
            get
            {
                if (!_hasValue)
                {
                    _value = (T)_container.Resolve(_context);
                    _hasValue = true;
                }
                return _value;
            }
        }
    }
}
