/// <summary>
/// Lookup table from a nibble value 0 to 15 to its uppercase hex digit.
/// </summary>
public static class TextConversion  {

    public static readonly char[] NIBBLE_TO_HEX = 
        {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
}
