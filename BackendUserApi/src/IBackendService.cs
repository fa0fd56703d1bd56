using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Backend.UserApi.Parameters;
using Backend.UserApi.Responses;

namespace Backend.UserApi
{
    /// <summary>
    /// Client for the account backend. Every call returns a typed response, except
    /// WireguardDisconnectAsync, which returns only a bool; the address methods manage which
    /// backend host is used.
    /// </summary>
    public interface IBackendService
    {
        /// <summary>
        /// Gibt an, ob ein Proxy verwendet wird.
        /// </summary>
        bool UseProxy { get; set; }

        /// <summary>
        /// Gibt an, ob ein eigener HttpClientHandler verwendet wird.
        /// </summary>
        bool UseCustomHttpClientHandler { get; set; }

        /// <summary>
        /// Anmeldung am App-Dienst
        /// </summary>
        Task<LoginResponse> LoginAsync(LoginParams parameters, CancellationToken? token);

        /// <summary>
        /// Abmeldung vom App-Dienst
        /// </summary>
        Task<LogoutResponse> LogoutAsync(LogoutParams parameters, CancellationToken? token);

        /// <summary>
        /// Überprüfung beim App-Dienst
        /// </summary>
        Task<VerifyResponse> VerifyAsync(VerifyParams parameters, CancellationToken? token);

        /// <summary>
        /// Zugangsdaten abrufen
        /// </summary>
        Task<CredentialsResponse> CredentialsAsync(CredentialsParams parameters, CancellationToken? token);

        /// <summary>
        /// Server abrufen
        /// </summary>
        Task<NodesResponse> NodesAsync(NodesParams parameters, CancellationToken? token);

        /// <summary>
        /// Zähler abrufen
        /// </summary>
        Task<CountersResponse> CountersAsync(CountersParams parameters, CancellationToken? token);

        /// <summary>
        /// Prüfen, ob eine VPN-Verbindung besteht
        /// </summary>
        Task<IsVpnResponse> IsVpnAsync(CancellationToken? token);

        /// <summary>
        /// Konfiguration abrufen
        /// </summary>
        Task<ConfigResponse> ConfigAsync(CancellationToken? token);

        /// <summary>
        /// Verbleibendes Datenvolumen abrufen
        /// </summary>
        Task<RemainingTrafficResponse> RemainingTrafficAsync(RemainingTrafficParams parameters, CancellationToken? token);

        /// <summary>
        /// Remote-Konfiguration abrufen
        /// </summary>
        Task<RemoteConfigResponse> RemoteConfigAsync(RemoteConfigParams parameters, CancellationToken? token);

        /// <summary>
        /// Kauf übermitteln
        /// </summary>
        Task<PurchaseResponse> PurchaseAsync(PurchaseParams parameters, CancellationToken? token);

        /// <summary>
        /// Aktuelle Daten abrufen
        /// </summary>
        Task<CurrentResponse> CurrentAsync(CurrentParams parameters, CancellationToken? token);

        /// <summary>
        /// Bereitstellung anfordern
        /// </summary>
        Task<ProvideResponse> ProvideAsync(ProvideParams parameters, CancellationToken? token);

        /// <summary>
        /// Bypass-Domänen abrufen
        /// </summary>
        Task<BypassDomainsResponse> BypassDomainsAsync(BypassDomainsParams parameters, CancellationToken? token);

        /// <summary>
        /// Netzwerkregeln abrufen
        /// </summary>
        Task<NetworkRulesResponse> NetworkRulesAsync(NetworkRulesParams parameters, CancellationToken? token);

        /// <summary>
        /// Feedback senden
        /// </summary>
        Task<FeedbackResponse> FeedbackAsync(FeedbackParams parameters, CancellationToken? token);

        /// <summary>
        /// Standorte abrufen
        /// </summary>
        Task<LocationsResponse> LocationsAsync(LocationsParams? parameters, CancellationToken? token);

        /// <summary>
        /// Wireguard verbinden
        /// </summary>
        Task<WireguardConnectResponse> WireguardConnectAsync(WireguardConnectParams parameters, CancellationToken? token);

        /// <summary>
        /// Wireguard-Update
        /// </summary>
        Task<WireguardUpdateResponse> WireguardUpdateAsync(WireguardSessionParams parameters, CancellationToken? token);

        /// <summary>
        /// Wireguard trennen
        /// </summary>
        Task<bool> WireguardDisconnectAsync(WireguardSessionParams parameters, CancellationToken? token);

        /// <summary>
        /// Die aktuelle Backend-Adresse abrufen.
        /// </summary>
        /// <returns></returns>
        Uri GetCurrentBackendAddress();

        /// <summary>
        /// Die namentlich aufgelöste Adresse abrufen.
        /// </summary>
        /// <returns></returns>
        IEnumerable<IPAddress> GetCurrentBackendAddressIps();

        /// <summary>
        /// Backend-Adresse auflösen und speichern
        /// </summary>
        /// <param name="baseUri">Backend-Adresse</param>
        void ResolveAndSafeBackendAddress(Uri baseUri);

        /// <summary>
        /// Backend-Adressen auflösen und speichern
        /// </summary>
        /// <param name="reserveUries">Liste der Reserve-Adressen</param>
        void ResolveAndSafeBackendAddresses(IEnumerable<Uri> reserveUries);

        /// <summary>
        /// Alle gespeicherten Adressen erneut auflösen.
        /// </summary>
        void ResolveAllStoredAddresses();

        /// <summary>
        /// Aktualisieren Sie die Basisadresse.
        /// </summary>
        /// <param name="baseUri">Neue Basisadresse</param>
        void UpdateBaseAddress(Uri baseUri);
    }
}
