/*
 * Receives recordset event callbacks through the RecordsetEvents interface and forwards each one
 * to a delegate held in a public field. The owning code assigns whichever delegate fields it
 * needs. Any callback whose field is still null returns without doing anything. Parameters
 * received by ref are forwarded by ref, so whatever a handler writes to them goes back to the
 * caller of the interface method.
 */
using System;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using AxHost = System.Windows.Forms.AxHost;

namespace ADODB
{
    /// <summary>
    /// With ClassInterfaceType.None and ComVisible(true), COM callers see this object only through
    /// the RecordsetEvents interface it implements, not through a generated class interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public sealed class RecordsetEvents_SinkHelper : RecordsetEvents
	{
		/// <summary>
		/// Set to 0 by the constructor; no member of this class reads or changes it afterwards.
		/// </summary>
		public int m_dwCookie;
		/// <summary>
		/// Each delegate field below backs the interface method with the matching event name. The
		/// fields are public so the owning code can set or clear them directly, and a null field
		/// makes that event a no-op.
		/// </summary>
		public RecordsetEvents_FetchCompleteEventHandler m_FetchCompleteDelegate;
		public RecordsetEvents_FetchProgressEventHandler m_FetchProgressDelegate;
		public RecordsetEvents_EndOfRecordsetEventHandler m_EndOfRecordsetDelegate;
		public RecordsetEvents_MoveCompleteEventHandler m_MoveCompleteDelegate;
		public RecordsetEvents_WillMoveEventHandler m_WillMoveDelegate;
		public RecordsetEvents_RecordsetChangeCompleteEventHandler m_RecordsetChangeCompleteDelegate;
		public RecordsetEvents_WillChangeRecordsetEventHandler m_WillChangeRecordsetDelegate;
		public RecordsetEvents_RecordChangeCompleteEventHandler m_RecordChangeCompleteDelegate;
		public RecordsetEvents_WillChangeRecordEventHandler m_WillChangeRecordDelegate;
		public RecordsetEvents_FieldChangeCompleteEventHandler m_FieldChangeCompleteDelegate;
		public RecordsetEvents_WillChangeFieldEventHandler m_WillChangeFieldDelegate;
		/// <summary>
		/// The null check keeps an unassigned handler from throwing when the event fires. adStatus
		/// is passed on by reference so a status the handler sets reaches the caller.
		/// </summary>
		public void FetchComplete(Error pError, ref EventStatusEnum adStatus, Recordset pRecordset)
		{
			if (m_FetchCompleteDelegate != null)
			{
				m_FetchCompleteDelegate(pError, ref adStatus, pRecordset);
			}
			return;
		}
		public void FetchProgress(int Progress, int MaxProgress, ref EventStatusEnum adStatus, Recordset pRecordset)
		{
			if (m_FetchProgressDelegate != null)
			{
				m_FetchProgressDelegate(Progress, MaxProgress, ref adStatus, pRecordset);
			}
			return;
		}
		/// <summary>
		/// Both fMoreData and adStatus are forwarded by reference, so the handler can change either
		/// value the caller sees.
		/// </summary>
		public void EndOfRecordset(ref System.Boolean fMoreData, ref EventStatusEnum adStatus, Recordset pRecordset)
		{
			if (m_EndOfRecordsetDelegate != null)
			{
				m_EndOfRecordsetDelegate(ref fMoreData, ref adStatus, pRecordset);
			}
		}
		public void MoveComplete(EventReasonEnum adReason, Error pError, ref EventStatusEnum adStatus, Recordset pRecordset)
		{
			if (m_MoveCompleteDelegate != null)
			{
				m_MoveCompleteDelegate(adReason, pError, ref adStatus, pRecordset);
			}
			return;
		}
		public void WillMove(EventReasonEnum adReason, ref EventStatusEnum adStatus, Recordset pRecordset)
		{
			if (m_WillMoveDelegate != null)
			{
				m_WillMoveDelegate(adReason, ref adStatus, pRecordset);
			}
		}

		public void RecordsetChangeComplete(EventReasonEnum adReason, Error pError, ref EventStatusEnum adStatus, Recordset pRecordset)
		{
			if (m_RecordsetChangeCompleteDelegate != null)
			{
				m_RecordsetChangeCompleteDelegate(adReason, pError, ref adStatus, pRecordset);
			}
		}

		public void WillChangeRecordset(EventReasonEnum adReason, ref EventStatusEnum adStatus, Recordset pRecordset)
		{
			if (m_WillChangeRecordsetDelegate != null)
			{
				m_WillChangeRecordsetDelegate(adReason, ref adStatus, pRecordset);
			}
		}

		public void RecordChangeComplete(EventReasonEnum adReason, int cRecords, Error pError, ref EventStatusEnum adStatus, Recordset pRecordset)
		{
			if (m_RecordChangeCompleteDelegate != null)
			{
				m_RecordChangeCompleteDelegate(adReason, cRecords, pError, ref adStatus, pRecordset);
			}
		}

		public void WillChangeRecord(EventReasonEnum adReason, int cRecords, ref EventStatusEnum adStatus, Recordset pRecordset)
		{
			if (m_WillChangeRecordDelegate != null)
			{
				m_WillChangeRecordDelegate(adReason, cRecords, ref adStatus, pRecordset);
			}
		}

		/// <summary>
		/// Fields is passed through as the untyped object received, together with its count
		/// cFields; no conversion or check happens here.
		/// </summary>
		public void FieldChangeComplete(int cFields, object Fields, Error pError, ref EventStatusEnum adStatus, Recordset pRecordset)
		{
			if (m_FieldChangeCompleteDelegate != null)
			{
				m_FieldChangeCompleteDelegate(cFields, Fields, pError, ref adStatus, pRecordset);
			}
		}

		public void WillChangeField(int cFields, object Fields, ref EventStatusEnum adStatus, Recordset pRecordset)
		{
			if (m_WillChangeFieldDelegate != null)
			{
				m_WillChangeFieldDelegate(cFields, Fields, ref adStatus, pRecordset);
			}
		}

		/// <summary>
		/// Internal, so only code in this assembly can create the helper. It starts with every
		/// delegate null, so no event is forwarded until a field is assigned.
		/// </summary>
		internal RecordsetEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_FetchCompleteDelegate = null;
			m_FetchProgressDelegate = null;
			m_EndOfRecordsetDelegate = null;
			m_MoveCompleteDelegate = null;
			m_WillMoveDelegate = null;
			m_RecordsetChangeCompleteDelegate = null;
			m_WillChangeRecordsetDelegate = null;
			m_RecordChangeCompleteDelegate = null;
			m_WillChangeRecordDelegate = null;
			m_FieldChangeCompleteDelegate = null;
			m_WillChangeFieldDelegate = null;
		}
		}

}
