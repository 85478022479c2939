using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.Common
{
    /// <summary>
    /// Единица работы над GTNExpertContext. lazyLoading = false: без прокси и ленивой загрузки
    /// (навигации только через Include в DAO).
    /// </summary>
    public class UnitOfWork : UnitOfWorkBase
    {
        public UnitOfWork(bool lazyLoading = true) : base(new GTNExpertContext())
        {
            _context.Configuration.LazyLoadingEnabled = lazyLoading;
            _context.Configuration.ProxyCreationEnabled = lazyLoading;
        }
    }
}
