public enum ExtraTypes
{
    Lock, Blocked, Unknown, Ghost
}
