using System;
using System.Globalization;
using System.Linq;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.Common
{
    /// <summary>Опции региона по номеру</summary>
    public class RegionOptionDAO : AbstractDAO<RegionOption>
    {
        public RegionOptionDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        /// <summary>Опция с номером id; её отсутствие — ошибка настройки</summary>
        public RegionOption Get(long id)
        {
            return DbSet.Find(id) ?? throw new ApplicationException("Не задана опция региона " + id + ".");
        }

        /// <summary>Значение опции как дата (dd.MM.yyyy или ISO); null, если опции нет или она пуста</summary>
        public DateTime? GetDateTimeOption(long id)
        {
            string value = DbSet.Where(x => x.Id == id).Select(x => x.ValueData).FirstOrDefault();
            DateTime date;
            if (DateTime.TryParse(value, CultureInfo.GetCultureInfo("ru-RU"), DateTimeStyles.None, out date)
                || DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return date;
            return null;
        }
    }
}
