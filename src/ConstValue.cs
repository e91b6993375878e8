/// <summary>
/// Constant values shared by the models.
/// </summary>
public class ConstValue
{
    public enum ID
    {
        /// <summary>
        /// An ID field that holds nothing.
        /// </summary>
        UnassignID = -1,
    }
}
