/*
 * Singleton whose Test method, exposed as a button, only throws a UnityException.
 */
using UnityEngine;
using UnityEngine.Events;

public class PerformanceReporter : SingletonBehavior<PerformanceReporter> {
    [Button("Test")]
    public ButtonCallback test;

    void Awake() { }

    public void Test() {
        throw new UnityException("Test Performance Reporting");
    }
}
