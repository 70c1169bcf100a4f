// The one list of every asset that Final Rift loads (LoadingScene's lists and pre-assets, Text.Init's
// fonts, the shaders of BloomComponent, Particles, Trails and StarfieldModule, and ShortRangeRadarScene's
// "white"). Paths are relative to the game's folder, as its ContentManagers ask for them.
namespace ContentBuilder
{
  /// <summary>
  /// Entries carry no file extension, and one name can appear in several tables; "ship29", for
  /// example, is in both Models and ModelEffectModels, and "dock02" is in both Models and
  /// BoxModels.
  /// </summary>
  static class Assets
  {
    /// <summary>
    /// Sound names are read under the "sounds/" prefix named at ContentFolder. They are not in
    /// numeric order ("ui12" comes before "ui08"), and some numbers are absent, so checking for a
    /// sound means scanning the whole list.
    /// </summary>
    public static readonly string[] Sounds =
    {
      "alarm", "ui01", "ui02", "ui04", "ui12", "ui08", "ui13", "ui15", "ui16", "ui19", "ui20", "ui21", "ui22",
      "ui23", "ui24", "ui25", "ui26", "ui27", "ui29", "ui30", "ui31", "ui32", "ui33", "ui34", "ui35", "ui36",
      "ui38", "ui39", "ui40", "ui42", "ui43", "ui44", "ui45", "ui46", "launch", "warp", "warpin", "warpout",
      "thrust", "jet", "hit01", "hit02", "elec", "loop01", "loop02", "loop03", "loop04", "loop05", "docked01",
      "danger01", "danger02",
    };

    /// <summary>
    /// Some models sit under "ships/" or "universe/" and others at the top level, so each name must
    /// keep its folder exactly as written. Every entry of ModelEffectModels and BoxModels is also
    /// in this list, and a model in neither table, such as "mine", "shield" or "ring", is built as
    /// the low sphere.
    /// </summary>
    public static readonly string[] Models =
    {
      "universe/sbox02", "universe/sun", "moon01", "ring", "atmosphere01", "planet_hi", "asteroid01",
      "asteroid02", "asteroid03", "asteroid04", "asteroid05", "asteroid06", "asteroid07", "asteroid08",
      "selectionring", "mappane", "universe/star", "cylinder", "debriscloud", "debriscloud02", "dock02",
      "ship31", "ship30", "ship19", "ships/ship20", "ship21", "ships/ship22", "ships/ship22debris", "ship24",
      "ships/ship25", "ships/ship26", "f458", "ships/ship28", "ship29", "ships/ship33", "ships/ship34",
      "ships/nt_lifter", "ships/nt_cruiser", "ships/nt_fighter01", "shield", "mine", "portal01", "portal02",
      "laser", "radarbase", "laser01",
    };

    // the models that the code switches to its own model effect (setUseBasicEffect(..., false), and the
    // Alien System Saviour's ship29 preview)
    public static readonly string[] ModelEffectModels =
    {
      "asteroid01", "asteroid02", "asteroid03", "asteroid04", "asteroid05", "asteroid06", "asteroid07",
      "asteroid08", "moon01", "planet_hi", "ship29",
    };

    // the models drawn as a box; all others are a low sphere
    public static readonly string[] BoxModels =
    {
      "dock02", "ship31", "ship30", "ship19", "ships/ship20", "ship21", "ships/ship22", "ships/ship22debris",
      "ship24", "ships/ship25", "ships/ship26", "f458", "ships/ship28", "ships/ship33", "ships/ship34",
      "ships/nt_lifter", "ships/nt_cruiser", "ships/nt_fighter01", "portal01", "portal02", "laser", "laser01",
      "radarbase", "mappane", "cylinder",
    };

    // models whose meshes the code addresses beyond the first (CreateDock turns dock02's third mesh)
    public static int MeshCount(string model)
    {
      // Only "dock02" gives 3; every other name gives 1, including names that are not in Models.
      return model == "dock02" ? 3 : 1;
    }

    /// <summary>
    /// Each of planet02 to planet10 and moon06 has a matching "_Normal" entry, and each laser
    /// colour has a plain and a "twin" texture. The special items run from si11 to si66 with both
    /// digits between 1 and 6. "longblip" and "hud/longblip" are two separate entries. "blipglow"
    /// and "circle" are loaded by LensFlareComponent, and "mbox", "ui/check" and "ui/cross" by
    /// ObjectivesDeliveredScene, so those names must stay here.
    /// </summary>
    public static readonly string[] Textures =
    {
      "title/Title01", "title/title02", "invpanel",
      "hud/xhair", "hud/longblip", "hud/docking", "uileftpanel", "uirightpanel", "ui/body", "ui/c", "ui/cl",
      "ui/cr", "ui/b", "ui/fl", "ui/fr", "ui/l", "ui/r", "ui/shield", "target", "target02", "circle", "hud/tri",
      "hud/tritint", "textbackground", "border", "hud/speed", "hud/speedborder", "hud/thrust",
      "hud/thrustborder", "hud/xhair_a", "hud/xhair_p", "hud/objtag", "hud/objtagl", "hud/objtagselect",
      "hud/objtagselectl", "hud/hullborder", "hud/seperator", "target_a", "stdblip", "triblip",
      "hud/longradarback", "longblip", "radarstick", "blipglow", "mbox", "gamepad/button_a", "gamepad/button_b",
      "gamepad/button_x", "gamepad/button_y", "ui/check", "ui/cross", "ui/info", "ui/ring01", "visited",
      "ui/arrow", "ui/arrows", "ui/crate", "ui/chat", "ui/man", "ui/skull", "ui/darrow", "ui/uarrow",
      "buttonselected", "button01", "gambletarget", "hazarddot", "trail", "missiletrail", "explosion01",
      "explosion02", "smoke02", "alienmissile", "missileexhaust", "dust01", "white", "moon06", "moon06_Normal",
      "planet02", "planet03", "planet04", "planet05", "planet06", "planet07", "planet08", "planet09", "planet10",
      "planet02_Normal", "planet03_Normal", "planet04_Normal", "planet05_Normal", "planet06_Normal",
      "planet07_Normal", "planet08_Normal", "planet09_Normal", "planet10_Normal", "gas03", "universe/sun02",
      "universe/background01", "universe/background02", "lasergreen", "laserblue", "laserpurple", "lasergold",
      "laserpink", "laserred", "laserorange", "lasergreentwin", "laserbluetwin", "laserpurpletwin",
      "lasergoldtwin", "laserpinktwin", "laserredtwin", "laserorangetwin",
      "specialitems/si11", "specialitems/si12", "specialitems/si13", "specialitems/si14", "specialitems/si15",
      "specialitems/si16", "specialitems/si21", "specialitems/si22", "specialitems/si23", "specialitems/si24",
      "specialitems/si25", "specialitems/si26", "specialitems/si31", "specialitems/si32", "specialitems/si33",
      "specialitems/si34", "specialitems/si35", "specialitems/si36", "specialitems/si41", "specialitems/si42",
      "specialitems/si43", "specialitems/si44", "specialitems/si45", "specialitems/si46", "specialitems/si51",
      "specialitems/si52", "specialitems/si53", "specialitems/si54", "specialitems/si55", "specialitems/si56",
      "specialitems/si61", "specialitems/si62", "specialitems/si63", "specialitems/si64", "specialitems/si65",
      "specialitems/si66", "dragons/d1", "dragons/d2", "dragons/d3", "dragons/d4", "dragons/d5", "dragons/d6",
      "title/icon02",
    };

    /// <summary>
    /// Font names are resolved under FontFolder, not ContentFolder; "default" is also the font the
    /// Guide's keyboard overlay loads as "fonts/default".
    /// </summary>
    public static readonly string[] Fonts = { "default", "military", "alien" };

    /// <summary>
    /// The two folder names differ in letter case ("content" and "Content"), which matters on
    /// case-sensitive file systems.
    /// </summary>
    public const string ContentFolder = "content";     // textures, models, sounds ("sounds/"), shaders ("shaders/")
    public const string FontFolder = "Content/fonts";
  }
}
