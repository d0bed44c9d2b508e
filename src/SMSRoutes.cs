/*
 * Declares SMSRoutes as an enum with no named members.
 */
namespace SMSPanel.Common.Enums
{
    public enum SMSRoutes
    {
    }
}
