namespace Duende.IdentityModel.OidcClient.DPoP;

/// <summary>
/// Represents a factory that generates proof tokens for DPoP.
/// </summary>
public interface IDPoPProofTokenFactory
{
    /// <summary>
    /// Creates a proof token for the given nonce and HTTP method and URL.
    /// </summary>
    /// <param name="request">The details of the proof to create.</param>
    /// <returns>A new proof token.</returns>
    public DPoPProof CreateProofToken(DPoPProofRequest request);
};
