namespace Microsoft.Provisioning.DeploymentTool.Engine
{
	public enum Action { None, Deploy, Undeploy, Redeploy, Modify, Verify }

	public enum TargetType { SQlServer, FileServer }

	public enum UiPrompt { CustomString, AccountPassword, VerifyFailed }

	/// <summary>
	/// One question of the engine to the user; DlgAskUser writes the answer or the cancel back.
	/// </summary>
	public class UiInfo
	{
		public UiPrompt prompt = UiPrompt.CustomString ;
		public string promptString = string.Empty ;
		public string caption = string.Empty ;
		public string answer = null ;
		public bool cancelEnabled = true ;
		public bool password = false ;
		public bool canceled = false ;
	}

	public delegate void UiHandler( UiInfo info ) ;
}
