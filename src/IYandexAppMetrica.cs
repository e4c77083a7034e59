using UnityEngine;

/// <summary> Провайдер аналитики AppMetrica </summary>
public interface IYandexAppMetrica
{
    /// <summary> Инициализирует провайдер с данным ApiKey </summary>
    void ActivateWithAPIKey(string apiKey);

    /// <summary> Отправляет сообщение text в AppMetrica </summary>
    void ReportEvent(string message);

    /// <summary> Отправляет сообщение text с параметрами parameters в AppMetrica</summary>
    void ReportEvent(string message, System.Collections.Hashtable parameters);

    /// <summary>
    /// Логирует ошибки в AppMetrica
    /// condition - сообщение об ошибке
    /// stackTrace - стек ошибки
    /// </summary>
    void ReportError(string condition, string stackTrace);
    
    /// <summary> Сообщает AppMetrica о том, что игра возобновила работу </summary>
    void OnResumeApplication();

    /// <summary> Сообщает AppMetrica о том, что игра приостановила работу </summary>
    void OnPauseApplication();

    /// <summary>
    /// Passes the user's location to AppMetrica.
    /// </summary>
    void SetLocation(LocationInfo locationInfo);

    /// <summary>
    /// Overrides the app version reported to AppMetrica.
    /// </summary>
    void SetCustomAppVersion(string appVersion);

    /// <summary> Устанавливает id площадки в AppMetrica </summary>
    void SetEnvironmentValue(string key, string value);

    /// <summary> Возможность включить или выключить определение местоположения пользователя в AppMtrica. По умолчанию включено. </summary>
    bool TrackLocationEnabled { set; }

    /// <summary> Интервал таймаута сессии AppMtrica. Время после которого новое состояние приложения вызовет создание новой сессии. По умолчанию это 10 секунд. </summary>
    uint SessionTimeout { set; }

    /// <summary> Отслеживание необработанных ошибок Unity в AppMetrica. Включение автоматического отслеживания выполняется при первом присвоении. </summary>
    bool ReportCrashesEnabled { set; }

    /// <summary>
    /// API level of the underlying AppMetrica library.
    /// </summary>
    int LibraryApiLevel { get; }

    /// <summary>
    /// Version string of the underlying AppMetrica library.
    /// </summary>
    string LibraryVersion { get; }
}
