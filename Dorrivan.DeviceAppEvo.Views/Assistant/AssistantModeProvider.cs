namespace Dorrivan.DeviceAppEvo.Views.Assistant
{
    /// <summary>
    /// The assistant's mode, shared by its steps; registered as a singleton, so every step reads
    /// what an earlier one set.
    /// </summary>
    public class AssistantModeProvider
    {
        public AssistantMode AssistantMode { get; set; }

        public AssistantSubMode AssistantSubMode { get; set; }
    }
}
