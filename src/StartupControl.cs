/*
 * Quits at startup when another process with this game's name is already running.
 */
using UnityEngine;

public class StartupControl : MonoBehaviour {

	void Awake () {
		if(ProcessExist()){
			print("Game Found");
			Application.Quit();
		}else{
			print("Game Not Found");
		}
	}

	private bool ProcessExist(){
		System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
		// This lookup includes the current process, so more than one match means another copy
		// exists.
		System.Diagnostics.Process[] runningProcess = System.Diagnostics.Process.GetProcessesByName(currentProcess.ProcessName);
		if(runningProcess.Length > 1){
			return true;
		}
		return false;
	}

	// Use this for initialization
	void Start () {
		
	}
}
