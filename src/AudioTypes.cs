public enum AudioTypes
{
    None, SFX_Pick, SFX_Drop, SFX_Combination, SFX_Error
}
