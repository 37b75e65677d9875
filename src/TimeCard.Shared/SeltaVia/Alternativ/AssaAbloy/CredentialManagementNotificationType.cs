/*
 * Notification types for credential management, numbered 0 to 8 by position; a generic failure and
 * a storage-full failure end the list.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public enum CredentialManagementNotificationType
    {
        Reserved,
        CredentialAdded,
        SingleCredentialDeleted,
        AllCredentialDeleted,
        AllDynamicCredentialsDeleted,
        AllStaticCredentialsDeleted,
        CredentialDatabaseUpdated,
        Fail,
        FailStorageFull
    }
}
