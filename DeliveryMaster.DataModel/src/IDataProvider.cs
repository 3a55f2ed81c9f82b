namespace DeliveryMaster.DataModel
{
    /// <summary>
    /// Интерфейс доступа к данным.
    /// </summary>
    public interface IDataProvider
    {
        #region Properties

        /// <summary>Gets or sets a value indicating whether NeedRefresh.</summary>
        bool NeedRefresh { get; set; }

        /// <summary>Gets or sets DisplayClientCount. Отображать количество клиентов.</summary>
        int DisplayClientCount { get; set; }
        #endregion

        #region Methods

        /// <summary>Получить количество записей в DataProvider без фильтра.</summary>
        /// <typeparam name="T">Тип записи.</typeparam>
        /// <returns>Количество записей.</returns>
        long GetCount<T>() where T : class;

        /// <summary>Получить количество записей в DataProvider после фильтрации.</summary>
        /// <returns>Количество записей.</returns>
        long GetLastQueryCount();

        /// <summary>Выгрузить список записей без фильтра.</summary>
        /// <typeparam name="T">Тип записи.</typeparam>
        /// <returns>Список.</returns>
        System.Collections.Generic.IEnumerable<T> GetList<T>() where T : class;

        /// <summary>Выгрузить список записей в заданном диапазоне.</summary>
        /// <typeparam name="T">Тип записи.</typeparam>
        /// <param name="lowerBound">Нижний диапазон.</param>
        /// <param name="upperBound">Верхний диапазон.</param>
        /// <returns>Список.</returns>
        System.Collections.Generic.IEnumerable<T> GetRange<T>(object lowerBound, object upperBound) where T : class;

        /// <summary>Выгрузить список записей в заданном диапазоне.</summary>
        /// <typeparam name="T">Тип записи.</typeparam>
        /// <param name="lowerBound">Нижний диапазон.</param>
        /// <param name="upperBound">Верхний диапазон.</param>
        /// <param name="additionalFilter">Дополнительный фильтр.</param>
        /// <returns>Список.</returns>
        System.Collections.Generic.IEnumerable<T> GetRange<T>(object lowerBound, object upperBound, object additionalFilter) where T : class;

        /// <summary>Получить запись по идентификатору.</summary>
        /// <typeparam name="T">Тип записи.</typeparam>
        /// <param name="itemID">Идентификатор записи.</param>
        /// <returns>Запись.</returns>
        T Get<T>(int itemID) where T : class;

        /// <summary>Создать новую запись.</summary>
        /// <typeparam name="T">Тип записи.</typeparam>
        void Add<T>() where T : class;

        /// <summary>Связать две записи.</summary>
        /// <typeparam name="T">Тип записи 1.</typeparam>
        /// <typeparam name="G">Тип записи 2.</typeparam>
        /// <param name="dstEntry">Запись 1.</param>
        /// <param name="srcEntry">Запись 2.</param>
        void AddTo<T, G>(T dstEntry, G srcEntry) where T : class where G : class;

        /// <summary>Сохранить все изменения в хранилище.</summary>
        void Save();

        /// <summary>Отменить изменения в записи.</summary>
        /// <typeparam name="T">Тип записи.</typeparam>
        /// <param name="entry">Запись.</param>
        void Cancel<T>(T entry) where T : class;

        /// <summary>Удалить запись.</summary>
        /// <typeparam name="T">Тип записи.</typeparam>
        /// <param name="entry">Запись.</param>
        void Delete<T>(T entry) where T : class;

        /// <summary>Удалить связь с другой записью.</summary>
        /// <typeparam name="T">Тип записи 1.</typeparam>
        /// <typeparam name="G">Тип записи 2.</typeparam>
        /// <param name="srcEntry">Запись 1.</param>
        /// <param name="dstEntry">Запись 2.</param>
        void DeleteFrom<T, G>(T srcEntry, G dstEntry) where T : class where G : class;

        /// <summary>Проверить создается ли новая запись или редактируется старая.</summary>
        /// <returns>Признак, что запись новая.</returns>
        bool GetIsExtra();
        #endregion
    }
}
