/*
 * The severity whose name prefixes each line Dev and Logger write.
 */
namespace Indigo.Framework.IO
{
    public enum LogType
    {
        Info,
        Warning,
        Error
    }
}
