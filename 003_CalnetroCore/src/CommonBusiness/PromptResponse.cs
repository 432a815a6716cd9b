namespace Calnetro.Core.CommonBusiness
{
    /// <summary>
    /// Ok is false when the input was cancelled. Text holds what was entered.
    /// </summary>
    public class PromptResponse
    {
        public bool Ok { get; set; }
        public string Text { get; set; }

    }
}
