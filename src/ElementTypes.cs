public enum ElementTypes
{
    Box_Red, Box_Green, Box_Blue, Box_Yellow, Box_Special, Box_Bomb, Box_Chameleon
}
