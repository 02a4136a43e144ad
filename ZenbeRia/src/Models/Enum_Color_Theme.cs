/*
 * The two color themes; the settings keep the chosen name.
 */
namespace ZenbeRia.Models
{
    public enum Enum_Color_Theme
    {
        Light,
        Dark
    }
}
