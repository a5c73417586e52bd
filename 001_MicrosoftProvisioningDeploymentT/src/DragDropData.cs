using Microsoft.Provisioning.DeploymentTool.Engine;

namespace Microsoft.Provisioning.DeploymentTool
{
	/// <summary>
	/// What a ServerListBox drags: a server and the target type of the list it comes from.
	/// </summary>
	public class DragDropData
	{
		private TargetType targetType;
		private string serverName;

		public DragDropData(TargetType targetType, string serverName)
		{
			this.targetType = targetType;
			this.serverName = serverName;
		}

		public TargetType TargetType { get { return targetType; } }
		public string ServerName { get { return serverName; } }
	}
}
