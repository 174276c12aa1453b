using UnityEngine;

public class VuforiaLicense
{
    /// <summary>
    /// PreserveAttribute keeps this uncalled static method from being stripped in builds.
    /// </summary>
    [UnityEngine.Scripting.PreserveAttribute]
    static string GetLicenseKey()
    {
        return license;
    }
    const string license = "YOUR_VUFORIA_LICENSE_KEY";
}
