/*
 * Hosts the server as a Windows service: Main hands one instance to ServiceBase.Run. OnStart
 * initializes Utils and then ServerConfig, gets the shared GroupServer and starts an MSNProxy
 * bound to it. OnStop stops only that proxy.
 */
using System.ComponentModel;
using System.ServiceProcess;

namespace GroupCommServer
{
	public class GroupCommService : System.ServiceProcess.ServiceBase
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		private GroupServer groupServer;
		private MSNProxy msnRobot;
		
		
		public GroupCommService()
		{
			// 该调用是 Windows.Forms 组件设计器所必需的。
			InitializeComponent();
		}
		
		/// <summary>
		/// 应用程序的主入口点。
		/// </summary>
		static void Main()
		{
			System.ServiceProcess.ServiceBase[] ServicesToRun;
			ServicesToRun = new System.ServiceProcess.ServiceBase[] { new GroupCommService() };

			System.ServiceProcess.ServiceBase.Run(ServicesToRun);
		}
		/// <summary> 
		/// 设计器支持所需的方法 - 不要使用代码编辑器 
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// GroupCommService
			// 
			this.ServiceName = "GroupCommService";
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				// components is never assigned in this class, so this branch finds it null.
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// 设置具体的操作，以便服务可以执行它的工作。
		/// </summary>
		protected override void OnStart(string[] args)
		{
			Utils.init();
			ServerConfig.init();
			
			groupServer=GroupServer.getInstance();
			
			msnRobot=new MSNProxy(groupServer);
			msnRobot.StartMSNProxyServer();
		}
 
		/// <summary>
		/// 停止此服务。
		/// </summary>
		protected override void OnStop()
		{
			// Relies on OnStart having created msnRobot; groupServer is not stopped here.
			msnRobot.StopMSNProxyServer();
		}
	}
}
