public enum FXTypes
{
    PreviewPosition, Unknown, Cage, Explosion
}
