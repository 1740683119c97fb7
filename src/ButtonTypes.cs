/// <summary>
/// Three button kinds numbered 0 to 2, None the default zero.
/// </summary>
public enum ButtonTypes
{
    None,
    Circlebutton_orange,
    Green_button_type_1
}
