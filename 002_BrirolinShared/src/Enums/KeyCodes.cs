namespace Brirolin.Shared.Enums
{
    /// <summary>
    /// Values are the codes the app matches against; the trailing notes give each key's code on the
    /// REC and CND platforms, which differ for playback, colour, Back and channel keys.
    /// </summary>
    public enum KeyCodes
    {
        Menu_Up = 38, //REC: 38, CND: 38
        Menu_Down = 40, //REC: 40, CND: 40
        Menu_Left = 37, //REC: 37, CND: 37
        Menu_Right = 39, //REC: 39, CND: 39
        Menu_OK = 13, //REC: 13, CND: 13

        // Playback
        Play = 415, //REC: 920, CND: 415
        Pause = 19, //REC: 19, CND: 19
        Stop = 413, //REC: 921, CND: 413
        Fast_Forward = 417, //REC: 905, CND: 417
        Rewind = 412, //REC: 900, CND: 412
        Chapter_Skip_Forward = 425, //REC: 903, CND: 425
        Chapter_Skip_Back = 424, //REC: 904, CND: 424
        Record = 416, //REC: 911, CND: 416

        // Number keys
        Num_Zero = 48, //REC: 48, CND: 48
        Num_One = 49, //REC: 49, CND: 49
        Num_Two = 50, //REC: 50, CND: 50
        Num_Three = 51, //REC: 51, CND: 51
        Num_Four = 52, //REC: 52, CND: 52
        Num_Five = 53, //REC: 53, CND: 53
        Num_Six = 54, //REC: 54, CND: 54
        Num_Seven = 55, //REC: 55, CND: 55
        Num_Eight = 56, //REC: 56, CND: 56
        Num_Nine = 57, //REC: 57, CND: 57

        // Colour keys
        Red = 403, //REC: 907, CND: 403
        Green = 404, //REC: 908, CND: 404
        Yellow = 405, //REC: 909, CND: 405
        Blue = 406, //REC: 910, CND: 406

        /// <summary>
        /// Back is 461 here but 8 on REC, so raw REC codes will not match this member.
        /// </summary>
        Back = 461, //REC: 8, CND: 461
        Information = 457, //REC: 457, CND: 457
        Exit = 27, //REC: 27, CND: 27
        Text = 459, //REC: 459, CND: 459 - Teletext Button
        Page_Up = 33, //REC: 33, CND: 33
        Page_Down = 34, //REC: 34, CND: 34
        /// <summary>
        /// REC sends 402 and 403 for channel keys; 403 collides with Red here, so unmapped REC
        /// codes can read as the wrong key.
        /// </summary>
        Channel_Up = 427, //REC: 402, CND: 427
        Channel_Down = 428, //REC: 403, CND: 428
        Subtitle = 460, //REC: 460, CND: 460
        Audio_Description = 450, //REC: 450, CND: 450
        Volume_Up = 447, //REC: 447, CND: 447
        Volume_Down = 448, //REC: 448, CND: 448
        Volume_Mute = 449, //REC: 449, CND: 449

        // G3 specific keys
        Audio_Description_G3 = 468, //REC: n/a, CND: 468
        /// <summary>
        /// Exit_G3 is 3 while Exit is 27; handlers wanting either exit must check both.
        /// </summary>
        Exit_G3 = 3, //REC: n/a, CND: 3
        Home_G3 = 36, //REC: n/a, CND: 36
    }
}
