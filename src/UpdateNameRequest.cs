/*
 * Serializable request body carrying the new display name, which Profile sends through
 * MultiplayerManager.UpdateDisplayName.
 */
using System;

[Serializable]
public class UpdateNameRequest
{
    public string displayName;
}
