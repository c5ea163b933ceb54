/*
 * Three options: one axis to center along, or Both for the two axes together.
 */
namespace Indigo.Framework.Xna
{
    public enum CenterOptions
    {
        Horizontal,
        Vertical,
        Both
    }
}
