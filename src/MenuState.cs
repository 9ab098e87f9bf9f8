/// <summary>
/// Enumerations for menu screens, game difficulty, shop categories, shop panel context and value
/// units.
/// </summary>
public enum MenuState { FirstScreen, Shop, Settings, Game, Pause, WinLose, Quest, Loading, Missions, Gender, GameMode, Difficulty, Tutorial }

public enum GameDifficulty { TRAINING, AVERAGE, UNBEATABLE }

public enum ShopType { SKINS, RACKETS, BALLS, ANOTHER }

public enum ShopPanelMode { Menu, Game }

public enum UnitType { Percentages, Units }
