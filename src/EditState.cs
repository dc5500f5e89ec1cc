/*
 * Whether the profile's display name is being viewed or edited.
 */
public enum editState
{
    viewPhase,
    EditPhase
}
