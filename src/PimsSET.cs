/*
 * Defines the COM-facing surface of the scenario tool and its shared enums. ISETEvents is the
 * dispatch event interface the host implements, and the four callback delegates repeat its method
 * signatures. IScenario is the dispatch interface the host calls to set the connection string and
 * model type, then launch, execute or run. The enums name model types, editing modes, arc kinds,
 * directions, status bar panels and bound sides.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Forms;
using Belnelia.SupplyChain.PIMS.PimsSET.Ex;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
	#region Scenario COM Callbacks
	/// <summary>
	/// Each ref string lets the callee write its result, such as DataXML or Status, back to the
	/// caller.
	/// </summary>
	public delegate void GetDataCallback(ref string PimsTable, int CaseID, ref string DataXML);
	public delegate void GetCasesCallback(ref string CaseXML);
	public delegate void SendDataCallback(ref string Command, ref string Data);
	public delegate void CheckFormulaCallback(ref string LogicExp, ref string Status);
	#endregion

	public delegate DataTable GetDataFromNodeDelegate(string PimsTable);

	/// <summary>
	/// Interface that the host provides to the applet thru connection point mechanism.
	/// In other words, this is the definition of an event source.
	/// </summary>
	[ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("27d90dda-9c43-4c93-9a80-72d947007311")]
	public interface ISETEvents
	{
		void GetData(ref string strPimsTable, int CaseID, ref string DataXML);
		void GetCases(ref string CaseXML);
		void SendData(ref string Command, ref string Data);
		void CheckFormula(ref string strLogicExp, ref string strStatus);
	}

	/// <summary>
	/// The fixed Guid is the COM identity of this interface, so changing it breaks clients that are
	/// already registered against it.
	/// </summary>
	[ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("09350075-0104-4e8e-b639-9a8f9e7d554d")]
	public interface IScenario
	{
		void Launch(string SetFile);
		bool RunPims();
		void Execute(string SetFile); 
		/// <summary>
		/// These two properties are write-only, so a COM client can set them but cannot read them
		/// back.
		/// </summary>
		string ConnectionString { set; }
		string ModelType { set; }
		bool NeedMultipleExecutions { get; }
		void GenerateEvaluationNodeCaseXML(string setFile, string connectionString);
	}


	#region [Enum] PimsModelType, OperationMode, ScenarioArcType, Direction, OperationSubMode
	/// <summary>
	/// The values are explicit, so any int cast to this enum depends on them; note that 7 equals 3
	/// | 5.
	/// </summary>
	public enum PimsModelType
	{
		MultiPeriodModel = 3,
		MultiPlantModel = 5,
		MultiPeriodPlantModel = 7,
		StandardModel = 1
	}

	public enum OperationMode
	{
		Select,
		SelectMove,
		AddSelection,
		AddParametric,
		AddOverride,
		AddArc1,
		AddArc2,
		AddEvaluation
	}

	public enum ScenarioArcType
	{
		Normal,
		SelectionLink,
		ParametricLink
	}

	public enum Direction
	{
		None,
		Forward,
		Back,
		Down,
		Up,
		Left,
		Right
	}

	public enum OperationSubMode
	{
		AutoArc,
		AutoArcOff
	}

	#endregion [Enum]

	#region [Enum] StatusPanels
	/// <summary>
	/// Indexes of the main window's status bar panels, in the order InitializeComponent adds them.
	/// </summary>
	public enum StatusPanels
	{
		Message,
		CasesTotal,
		CasesCurrent
	}
	#endregion [Enum]

	#region [Enum] BoundPosition
	public enum BoundPosition
	{
		Left,
		Right,
		Top,
		Bottom
	}
	#endregion [Enum]
}
