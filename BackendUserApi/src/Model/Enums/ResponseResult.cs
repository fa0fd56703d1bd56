using JetBrains.Annotations;

namespace Backend.UserApi.Model.Enums
{
    /// <summary>
    /// Ergebnis der API-Antwort
    /// </summary>
    [PublicAPI]
    public enum ResponseResult
    {
        /// <summary>
        /// Kein Ergebnis
        /// </summary>
        None,

        /// <summary>
        /// OK
        /// </summary>
        Ok,

        /// <summary>
        /// Nicht autorisiert
        /// </summary>
        NotAuthorized,

        /// <summary>
        /// DevicesExceeded
        /// </summary>
        DevicesExceeded,

        /// <summary>
        /// Antwortet nicht
        /// </summary>
        NotResponding,

        /// <summary>
        /// Fehler
        /// </summary>
        Error,

        /// <summary>
        /// Nicht gefunden
        /// </summary>
        NotFound,

        /// <summary>
        /// Benutzer existiert bereits
        /// </summary>
        UserAlreadyExists,

        /// <summary>
        /// Lizenz nicht gefunden
        /// </summary>
        LicenseNotFound,

        /// <summary>
        /// Benutzer ist bereits deaktiviert
        /// </summary>
        UserAlreadyDisabled,

        /// <summary>
        /// Ungültiger Parameter
        /// </summary>
        InvalidParams,

        /// <summary>
        /// Beförderer nicht gefunden
        /// </summary>
        CarrierNotFound,

        /// <summary>
        /// Verarbeitungsfehler
        /// </summary>
        ProcessingError,

        /// <summary>
        /// Abgelaufen
        /// </summary>
        Expired,

        /// <summary>
        /// Ungültig
        /// </summary>
        Invalid,

        /// <summary>
        /// verboten
        /// </summary>
        Forbidden,

        /// <summary>
        /// Nicht verfügbare Server
        /// </summary>
        ServerUnavailable,

        /// <summary>
        /// Zu viele Sitzungen
        /// </summary>
        SessionsExceed,
        
        /// <summary>
        /// Zu viele Sitzungen
        /// </summary>
        SessionsExceeded,

        /// <summary>
        /// Verbrauchte Daten übertreffen
        /// </summary>
        TrafficExceed,
        
        /// <summary>
        /// Verbrauchte Daten übertreffen
        /// </summary>
        TrafficExceeded,

        /// <summary>
        /// Das Erfassungsintervall ist zu lang.
        /// </summary>
        IntervalTooLong,

        /// <summary>
        /// Ungültiges Erfassungsintervall.
        /// </summary>
        IntervalInvalid,

        /// <summary>
        /// Bearbeitung der Lizenz ist deaktiviert
        /// </summary>
        LicenseEditDisabled,

        /// <summary>
        /// Mail-Adresse nicht festgelegt
        /// </summary>
        EmailNotSet,

        /// <summary>
        /// Mailadresse nicht aktiviert
        /// </summary>
        EmailNotEnabled,

        /// <summary>
        /// Interner Serverfehler
        /// </summary>
        InternalServerError,

        /// <summary>
        /// Unbegrenzt
        /// </summary>
        Unlimited,

        /// <summary>
        /// Der angegebene Server konnte nicht gefunden werden.
        /// </summary>
        ServerNotFound,

        /// <summary>
        /// Der Kauf ist ungültig.
        /// </summary>
        InvalidPurchase,

        /// <summary>
        /// Der Benutzer ist gesperrt.
        /// </summary>
        UserSuspended,

        /// <summary>
        /// Ungültige Anfrage
        /// </summary>
        BadRequest,

        /// <summary>
        /// Wird geprüft
        /// </summary>
        Checking,

        /// <summary>
        /// OAuth-Fehler
        /// </summary>
        OauthError,

        /// <summary>
        /// Anzahl der Aufrufe überschritten
        /// </summary>
        TooManyRequests,

        /// <summary>
        /// Ungültige Antwort
        /// </summary>
        InvalidResponse,

        /// <summary>
        /// Zeitüberschreitung der Anfrage
        /// </summary>
        RequestTimeout,
        
        /// <summary>
        /// 伝送エラー
        /// </summary>
        TransportError
    }
}
