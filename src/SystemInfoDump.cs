/*
 * Writes device, OS, memory, CPU and graphics capabilities from Unity's SystemInfo to the log
 * once, in Awake, one Debug.Log line per value.
 */
using UnityEngine;

public class SystemInfoDump : MonoBehaviour
{
    void Awake()
    {
        Debug.Log("Device: " + SystemInfo.deviceName);
        Debug.Log("Device model: " + SystemInfo.deviceModel);
        // Writes the device's unique identifier into the log in plain text.
        Debug.Log("Device ID: " + SystemInfo.deviceUniqueIdentifier);
        Debug.Log("OS: " + SystemInfo.operatingSystem);
        // Unity reports this in megabytes.
        Debug.Log("RAM: " + SystemInfo.systemMemorySize);
        Debug.Log("CPU: " + SystemInfo.processorType);
        Debug.Log("Processor count: " + SystemInfo.processorCount);
        Debug.Log("Graphics card: " + SystemInfo.graphicsDeviceName);
        Debug.Log("Graphics API: " + SystemInfo.graphicsDeviceVersion);
        // Also reported in megabytes.
        Debug.Log("Graphics card memory: " + SystemInfo.graphicsMemorySize);
        Debug.Log("Graphics card supports NPOT: " + SystemInfo.npotSupport);
        Debug.Log("Graphics card supports image effects: " + SystemInfo.supportsImageEffects);
        Debug.Log("Graphics card support shadows: " + SystemInfo.supportsShadows);
    }
}
