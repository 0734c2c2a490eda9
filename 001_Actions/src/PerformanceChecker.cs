/*
 * Picks a quality level once at startup and then loads the scene named "Test": devices reporting
 * under 1030 MB of system memory get the level named "low", all others the level named "high".
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PerformanceChecker: MonoBehaviour {
    private void Awake() {
        // A name that matches no quality level leaves its index at 0, the first level.
        int lowIndex = 0;
        int highIndex = 0;
        for(int i=0;i<QualitySettings.names.Length;i++){
            string propName = QualitySettings.names[i];
            if(propName=="low"){
                lowIndex = i;
            }
            if(propName=="high"){
                highIndex = i;
            }
        }

        int targetQualityLevel = SystemInfo.systemMemorySize < 1030 ? lowIndex : highIndex;
        if(QualitySettings.GetQualityLevel() != targetQualityLevel){
            QualitySettings.SetQualityLevel(targetQualityLevel);
        }
        SceneManager.LoadScene("Test");
    }
}
