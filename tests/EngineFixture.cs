using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: the engine stand-in is one static player, so each test starts it afresh
/// and may read what was logged.
/// </summary>
public abstract class EngineFixture : IDisposable
{
    protected readonly List<string> Logs = new List<string>();

    protected EngineFixture()
    {
        Engine.Reset();
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type) { Logs.Add(type + ": " + condition); }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Engine.Reset();
    }
}
