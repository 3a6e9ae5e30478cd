public enum UITypes
{
    Intro, LevelChange, Tutorial, LevelComplete, GameOver, DEMO, Toolbox
}
