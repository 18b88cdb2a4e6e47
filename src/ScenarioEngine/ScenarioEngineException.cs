/*
 * Exception type that the scenario engine reports through its ExceptionListener; all three
 * constructors pass straight to Exception.
 */
using System;

namespace ScenarioEngine
{
/// <summary>
/// Sdk exception.
/// </summary>
public class ScenarioEngineException : Exception{
    //constructor
    public ScenarioEngineException(): base(){ }
    public ScenarioEngineException(string message): base(message){ }
    public ScenarioEngineException(string message, Exception inner): base(message,inner){ }
}
}
