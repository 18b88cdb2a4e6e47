namespace ScenarioEngine
{
    /// <summary>
    /// フェードイン演出の基底（FadeOutBase と同じ仕組み）
    /// </summary>
    public class FadeInBase : FadeOutBase
    {
    }
}
