/*
 * Two update states: not yet begun, or finished successfully.
 */
namespace LIVE204
{
    public enum UPDATE_STATUS
    {
        UPDATE_NO_BEGIN,
        UPDATE_SUCCESS
    }
}
