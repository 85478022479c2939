using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using System.Linq.Expressions;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.GTNExpert.Platform.DAL.Common
{
    /// <summary>
    /// Базовый DAO сущности T. Изменения сохраняет вызывающий через SaveChanges единицы работы.
    /// </summary>
    public abstract class AbstractDAO<T> where T : class
    {
        protected UnitOfWorkBase _unitOfWork;

        protected AbstractDAO(UnitOfWorkBase unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        protected DbSet<T> DbSet
        {
            get { return _unitOfWork.DbSet<T>(); }
        }

        /// <summary>Набор для чтения (наследники добавляют Include)</summary>
        protected virtual IQueryable<T> DbSetView
        {
            get { return DbSet; }
        }

        protected virtual IQueryable<T> GetAllQueryMain(BaseQueryParam param)
        {
            return DbSetView;
        }

        public List<T> GetAll()
        {
            return DbSetView.ToList();
        }

        public virtual List<T> GetAll(BaseQueryParam param)
        {
            return GetAllQueryMain(param).ToList();
        }

        /// <summary>Запись по Id (через DbSetView) или null</summary>
        public T GetById(long id)
        {
            ParameterExpression x = Expression.Parameter(typeof(T), "x");
            var byId = Expression.Lambda<System.Func<T, bool>>(
                Expression.Equal(Expression.Property(x, "Id"), Expression.Constant(id)), x);
            return DbSetView.FirstOrDefault(byId);
        }

        /// <summary>Новая сущность, уже добавленная в контекст</summary>
        public T Create()
        {
            return DbSet.Add(DbSet.Create());
        }

        public T Add(T entity)
        {
            return DbSet.Add(entity);
        }

        public virtual void Delete(long id)
        {
            T entity = GetById(id);
            if (entity != null)
                DbSet.Remove(entity);
        }

        /// <summary>Ошибки проверки добавленных и изменённых сущностей контекста</summary>
        public IEnumerable<DbEntityValidationResult> Validate()
        {
            return _unitOfWork._context.GetValidationErrors();
        }

        /// <summary>
        /// Страница page (с 1) по limit строк запроса sql, упорядоченного по sort ("Поле [ASC|DESC], ...")
        /// </summary>
        protected string GetPaging(string sql, int page, int limit, string sort)
        {
            string paged = "SELECT * FROM (" + sql + ") t" + (string.IsNullOrWhiteSpace(sort) ? "" : " ORDER BY " + sort);
            if (limit <= 0)
                return paged;
            return paged + " LIMIT " + limit + " OFFSET " + (page > 1 ? (long)(page - 1) * limit : 0);
        }
    }
}
