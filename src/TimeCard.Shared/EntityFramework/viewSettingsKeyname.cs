/*
 * Carries one string property per system setting. The settings cover database and archiving,
 * booking and balance rules, mail, password policy, Zuko alarms, correction-app options, LuG, eAU,
 * Windows, LDAP and Entra sign-in, DATEV, Exchange sync and message notifications. Every property
 * is a plain settable string with no parsing or defaults, so ports, flags, dates and ids reach
 * callers as text and must be converted there.
 */
using Newtonsoft.Json;

using NLog;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
public class viewSettingsKeyname
{
    /// <summary>
    /// KeyDbVersion is a string here, even though the store function fctGetDBVersionInt returns an
    /// int.
    /// </summary>
    public string KeyDbVersion {get; set;}

    public string KeyDbSave {get; set;}

    public string KeyArchiveDate {get; set;}

     public string KeySaveMonth {get; set;}

     public string KeyBalanceFuture {get; set;}

     public string KeyEmployeeIdAlpha {get; set;}

     public string KeyDomainName {get; set;}

     public string ELODomainName {get; set;}

     /// <summary>
     /// KeyCloseDate and KeyCloseDateComment are separate strings, and nothing in this type keeps
     /// them in step.
     /// </summary>
     public string KeyCloseDate {get; set;}

     public string KeyCloseDateComment {get; set;}

     public string KeyPrjAutoend {get; set;}

     public string KeyBookingsDeleteAlways {get; set;}

     public string KeyDefaultHolidayProfile {get; set;}

     public string KeyMonthlyAverage {get; set;}

     public string KeyBookingImage {get; set;}

     public string HideBalanceOnDevice {get; set;}

     public string TransmitProjectsToLegacyDevices {get; set;}


    /// <summary>
    /// Mail server settings such as port, security mode, enabled flag and auth mode are strings
    /// too, so a numeric port or a boolean flag must be parsed by whoever reads it.
    /// </summary>
    public string KeySmtpServer {get; set;}


    public string KeySmtpCert {get; set;}

    public string KeySmtpCertPath {get; set;}


    public string KeySmtpPort {get; set;}

    public string KeySmtpSecurity {get; set;}

    public string KeySmtpEnabled {get; set;}


    public string KeySmtpSender {get; set;}


    public string KeySmtpAuthMode {get; set;}


    public string KeySmtpUser {get; set;}

    public string KeySmtpPassword {get; set;}

    /// <summary>
    /// Three app-registration values for the 365 mail variant (app id, client secret and tenant
    /// id), kept separate from KeySmtpUser and KeySmtpPassword.
    /// </summary>
    public string KeySmtp365AppId {get; set;}

    public string KeySmtp365ClientSecret {get; set;}

    public string KeySmtp365tenantId {get; set;}

    public string KeyRequireStrongPassword {get; set;}

     public string KeyHalfHolidayAllowed {get; set;}

     public string KeyReminderDays {get; set;}

     public string KeyDemo {get; set;}

     /// <summary>
     /// Zuko entries: a key pair, an update time, three alarm-related strings and a message
     /// profile.
     /// </summary>
     public string ZukoPrivateKey {get; set;}

     public string ZukoPublicKey {get; set;}

     public string ZukoUpdateTime {get; set;}

     public string ZukoAlarmLockedKey {get; set;}

     public string ZukoAlarmInvalidAccess {get; set;}

     public string ZukoAlarmNotTransmitted {get; set;}

     public string ZukoAlarmMessageProfile {get; set;}

     public string LicenseMessageProfile {get; set;}

     public string CalculationCurrentlyRunning {get; set;}

    public string KeyFileAttachmentPath {get; set;}

     public string KeyLockedUser {get; set;}

     /// <summary>
     /// Correction-app settings: KeyHasCorrApp plus four options for pauses, bookings, the AZ
     /// profile and evaluation.
     /// </summary>
     public string KeyHasCorrApp {get; set;}

     public string KeyCorrAppPause {get; set;}

     public string KeyCorrAppBookings {get; set;}

     public string KeyCorrAppAZProfil {get; set;}

     public string KeyCorrAppEval {get; set;}

    public string LuGAvailable {get; set;}

    public string LuGDomain {get; set;}

    public string LuGUser {get; set;}

    public string LuGPassword {get; set;}

    public string LuGApiKey {get; set;}

     public string KeyDeleteMailobox {get; set;}

     public string KeyDeleteBookingImage {get; set;}

     public string KeyDeleteLocation {get; set;}

     public string KeyDeleteACBookings {get; set;}

    /// <summary>
    /// eAU settings: availability, requirement, overdue and inconsistency entries, two message
    /// profiles and a port.
    /// </summary>
    public string eAUAvailable {get; set;}

    public string eAURequired {get; set;}

    public string eAUOverdue {get; set;}

    public string eAUMessageProfile {get; set;}

    public string eAUErrorMessageProfile {get; set;}

    public string eAUInconsistent {get; set;}

    public string eAUPort {get; set;}

     /// <summary>
     /// Sign-in settings: Windows authentication, then LDAP path and credentials, a login mode, and
     /// finally Entra app id, secret, port and tenant.
     /// </summary>
     public string KeyWinAuthActive {get; set;}

     public string KeyLDAPPath {get; set;}

     public string KeyWinAuthPort {get; set;}

     public string KeyLoginMode {get; set;}

     public string KeyLDAPAuth {get; set;}

     public string KeyLDAPUser {get; set;}

     public string KeyLDAPPassword {get; set;}

     public string KeyEntraAppId {get; set;}

     public string KeyEntraAppSecret {get; set;}

     public string KeyEntraAuthPort {get; set;}

     public string KeyEntraTenantId {get; set;}

    /// <summary>
    /// DATEV connection values: login secret, client id, consultant and client numbers, mail
    /// address and API type.
    /// </summary>
    public string KeyDatevLoginSecret {get; set;}

    public string KeyDatevClientID {get; set;}

    public string KeyDatevConsultantNumber {get; set;}

    public string KeyDatevLClientNumber {get; set;}

    public string KeyDatevClientMail {get; set;}

    public string KeyDatevAPITyp {get; set;}

     public string KeyTimeCardGOAppID {get; set;}

     public string KeyMessagenotifcationLastapplicationmessage {get; set;}

     public string KeyMessagenotifcationLastpersonalmessage {get; set;}

     /// <summary>
     /// Exchange sync settings: domain names, an offset, an internal-use switch, subject, body and
     /// signature texts for the internal and external variants, and a licence entry.
     /// </summary>
     public string KeyExchangeSyncDomainNames {get; set;}

     public string KeyExchangeSyncOffset {get; set;}

     public string KeyExchangeSyncUseInternal {get; set;}

     public string KeyExchangeSyncSubjectInternal {get; set;}

     public string KeyExchangeSyncBodyInternal {get; set;}

     public string KeyExchangeSyncSignatureInternal {get; set;}

     public string KeyExchangeSyncSubjectExternal {get; set;}

     public string KeyExchangeSyncBodyExternal {get; set;}

     public string KeyExchangeSyncSignatureExternal {get; set;}

     public string KeyExchangeSyncLic {get; set;}

     public string KeyContactPersonId {get; set;}

     public string KeyMonthEndClosingAutomatic {get; set;}

     public string KeyPartnerSupportLink {get; set;}
}

}
