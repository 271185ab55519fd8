using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Microsoft.UltraCam.Core.Managed
{
	/// <summary>
	/// Data structure used to cache current component status.
	/// </summary>
	[DataContract]
	public class Status
	{
	//	#	#	#	#	#	PUBLIC	#	#	#	#	#	
		public Status()
		{			
			// m_Status is the bitwise union of StatusBit flags for every item added, so HasError
			// and the other checks avoid scanning the list. Only Reset clears it.
			m_Status = 0;
			m_StatusList = new List<StatusItem>();
			// This differs from Reset, which sets a default DateTime. A fresh Status carries the
			// construction time, and the first AddItem sets it again.
			m_Time = DateTime.Now;
			m_Description = "";
		}

        /// <summary>
        /// This constructor is used to specify the description of the status as an additional info.
        /// E.g.: When the status object is used to hold the configuration status of a client the description should
        /// indicate this, this is usefull for debugging.
        /// </summary>
        /// <param name="description">description of the status</param>
		public Status(string description) : this() { m_Description = description; }
        public Status(Status status) : this() 
		{ 
			// A null source yields an empty status stamped with the current time instead of
			// throwing.
			if (status != null)
			{
				Add(status);
				// Add keeps this.m_Time only when it is earlier and non-default, so the source's
				// time is copied explicitly here.
				m_Time = status.GetTime();
			}
		}

		public List<StatusItem> StatusList
		{
			get 
			{
				// This returns a copy, so callers can change the list without changing this
				// status. The items themselves are shared.
				return GetStatusList();
			}
		}
		public StatusItem LastWarning
		{
			get
			{
				return GetLastWarning();
			}
		}
		public StatusItem LastError
		{
			get
			{
				return GetLastError();
			}
		}
		public StatusItem LastDebugInfo
		{
			get
			{
				return GetLastDebugInfo();
			}
		}
		public string Description
		{
			get { return m_Description; }
			set { m_Description = value;}
		}
		public string Time
		{
			get 
			{
				// Only the time of day is returned, formatted with the current culture. The date
				// is dropped.
				return m_Time.ToLongTimeString();
			}
		}


		public void Init() { Reset(); }
		
		public bool IsEmpty()       {return (m_StatusList.Count == 0);}
		/// <summary>
		/// Warnings and debug info do not affect IsOk. Only the error bit counts.
		/// </summary>
		public bool IsOk()          {return (!HasError());}

		public bool HasDebugInfo()  {return ((m_Status & (int)StatusBit.STATUS_BIT_DEBUGINFO) == (int)StatusBit.STATUS_BIT_DEBUGINFO);}
		public bool HasWarning()    {return ((m_Status & (int)StatusBit.STATUS_BIT_WARNING) == (int)StatusBit.STATUS_BIT_WARNING);} 
		public bool HasError()      {return ((m_Status & (int)StatusBit.STATUS_BIT_ERROR) == (int)StatusBit.STATUS_BIT_ERROR);}
		public int GetStatus()      {return m_Status;}
         
        /// <summary>
        /// Checks, whether the status contains a status item of specified type.
        /// </summary>
        /// <param name="type">The status type to check for existence</param>
        /// <returns>true, if the level type exists</returns>
        public bool HasStatusType(StatusItem.StatusType type)
        { 
            switch (type)
            {
                case StatusItem.StatusType.STATUS_DEBUGINFO:
                    return HasDebugInfo();
                case StatusItem.StatusType.STATUS_WARNING:
                    return HasWarning();
                case StatusItem.StatusType.STATUS_ERROR:
                    return HasError();
            }
            // Unknown type values report false instead of throwing.
            return false;
        }

		public List<StatusItem> GetStatusList()		{return new List<StatusItem>(m_StatusList);}
        public StatusItem GetLastDebugInfo()        {return GetLastItem(StatusItem.StatusType.STATUS_DEBUGINFO);}
        public StatusItem GetLastWarning()          {return GetLastItem(StatusItem.StatusType.STATUS_WARNING);}
        public StatusItem GetLastError()            {return GetLastItem(StatusItem.StatusType.STATUS_ERROR);}

		/// <summary>
		/// Returns a copy of the newest item of the given type. When no such item exists, it
		/// returns a default StatusItem, which is debug info with code 0. It does not return null.
		/// </summary>
		public StatusItem GetLastItem(StatusItem.StatusType statusType)
		{
			// Get last item of the given type
			if (IsEmpty() || !HasStatusType(statusType))
			{
				// This default item is typed STATUS_DEBUGINFO. Callers cannot tell it from a real
				// debug entry by its type alone.
				return new StatusItem();
			}
			for (int i=m_StatusList.Count -1 ; i>=0 ; i--)
			{
				StatusItem tmpStatusItem = m_StatusList[i];
				if (tmpStatusItem.GetType() == statusType)
				{
					return new StatusItem(tmpStatusItem);
				}
			}
			return null;
		}

        public StatusItem GetFirstDebugInfo()        { return GetFirstItem(StatusItem.StatusType.STATUS_DEBUGINFO); }
        public StatusItem GetFirstWarning()          { return GetFirstItem(StatusItem.StatusType.STATUS_WARNING); }
        public StatusItem GetFirstError()            { return GetFirstItem(StatusItem.StatusType.STATUS_ERROR); }

        /// <summary>
        /// Unlike GetLastItem, this returns null when no item of the type exists.
        /// </summary>
        public StatusItem GetFirstItem(StatusItem.StatusType statusType)
        {
            // Get first item of the given type
            if (!IsEmpty() && HasStatusType(statusType))
            {
                for (int i = 0; i < m_StatusList.Count ; i++)
                {
                    StatusItem tmpStatusItem = m_StatusList[i];
                    if (tmpStatusItem.GetType() == statusType)
                    {
                        return new StatusItem(tmpStatusItem);
                    }
                }
            }
            return null;
        }

		public string GetDescription()  {return Description;}       
		public string GetTimeString() {return Time;}                
        public DateTime GetTime() {return m_Time;}
		public void SetTime( DateTime newTime ) { m_Time = newTime; }

        // error
        public void AddError(ComponentType component, int errorCode, string message)
		{
            AddItem(component, errorCode, message, StatusItem.StatusType.STATUS_ERROR);
		}
        public void AddError(ComponentType component, ErrorDefinition error)
        {
            AddError(component, error.code, error.message);
        }
        public void AddError(StatusItem statusItem)
        {
            AddError(statusItem.GetComponent(), statusItem.GetErrorCode(), statusItem.GetMessage());
        }
        public void AddError(string message)
        {
            AddError(ComponentType.NOT_DEFINED, 0, message);
        }

        /// <summary>
        /// Set means replace. Reset drops all previous items, the flags, the description and the
        /// time before the single error is added.
        /// </summary>
        public void SetError(ComponentType component, int errorCode, string message)
        {
            Reset();
            AddError(component, errorCode, message);
        }
		public void SetError(ComponentType component, ErrorDefinition error)
		{
			SetError(component, error.code, error.message);
		}
		public void SetError(StatusItem statusItem)
		{
			SetError(statusItem.GetComponent(), statusItem.GetErrorCode(), statusItem.GetMessage());
		}
		public void SetError(string message)
		{
			SetError(ComponentType.NOT_DEFINED, 0, message);
		}
        public void SetDescription(string description)
        {
            m_Description = description;
        }
 
        // warning
		public void AddWarning(ComponentType component, int errorCode, string message)
        {
		    AddItem(component, errorCode, message, StatusItem.StatusType.STATUS_WARNING);
		}

		public void AddWarning(ComponentType component, string message)
		{
			AddItem(component, 0, message, StatusItem.StatusType.STATUS_WARNING);
		}

		public void AddWarning(ComponentType component, ErrorDefinition error)
        {
            AddWarning(component, error.code, error.message);
        }
		public void AddWarning(StatusItem statusItem)
        {
            AddWarning(statusItem.GetComponent(), statusItem.GetErrorCode(), statusItem.GetMessage());
        }
		public void AddWarning(string message)
		{
			AddWarning(ComponentType.NOT_DEFINED, 0, message);
		}

        // debuginfo
		public void AddDebugInfo(ComponentType component, string message)
        {
            AddItem(component, 0, message, StatusItem.StatusType.STATUS_DEBUGINFO);
        }
		public void AddDebugInfo(string message)
		{
			AddDebugInfo(ComponentType.NOT_DEFINED, message);
		}

        // generic
		public void AddItem(ComponentType component, int errorCode, string message, StatusItem.StatusType type)
		{
			StatusItem statusItem = new StatusItem(component, errorCode, message, type);
			AddItem(statusItem);
		}
		public void AddItem(StatusItem statusItem)
		{
			// The timestamp marks when the first item arrived. Later items do not move it.
			if (m_StatusList.Count == 0)
			{
				m_Time = DateTime.Now;
			}
			m_StatusList.Add(statusItem);

			// update status union
			switch (statusItem.GetType())
			{
				case StatusItem.StatusType.STATUS_DEBUGINFO:
					m_Status |= (int)StatusBit.STATUS_BIT_DEBUGINFO;
					break;
				case StatusItem.StatusType.STATUS_WARNING:
					m_Status |= (int)StatusBit.STATUS_BIT_WARNING;
					break;
				case StatusItem.StatusType.STATUS_ERROR:
					m_Status |= (int)StatusBit.STATUS_BIT_ERROR;
					break;
			}
		}
		/// <summary>
		/// Flags are merged with OR, so a merged status keeps the worst level of both sides. A null
		/// argument throws at GetStatusList.
		/// </summary>
		public void Add(Status status)
		{
			List<StatusItem> newStatusList = status.GetStatusList();
			m_StatusList.AddRange(newStatusList);

			// update status union
			m_Status |= status.GetStatus();

			// An existing description wins. The other status's description is taken only when this
			// one is null or empty.
			if (string.IsNullOrEmpty(m_Description))
				m_Description = status.GetDescription();

			// The earlier of the two times is kept. A default time on this side, as left by Reset,
			// is never replaced, so after a Reset the merged time stays default.
			if (m_Time > status.GetTime())
			{
				if (m_Time.CompareTo(new DateTime()) != 0) // skip default time
					m_Time = status.GetTime();
			}
		}
		/// <summary>
		/// Used to fold a sub-status in without making this status fail. Error items are re-added
		/// as warnings with the same component, code and message, and the other items pass through
		/// unchanged.
		/// </summary>
		public void AddErrorsAsWarning(Status status)
		{
			List<StatusItem> newStatusList = status.GetStatusList();
			foreach (StatusItem item in newStatusList)
			{
				// Items are added one at a time so the flag union is rebuilt from the converted
				// types. Copying the source flags would keep the error bit.
				if (!item.IsError())
					AddItem(item);
				else
					AddWarning(item);
			}

			if (string.IsNullOrEmpty(m_Description))
				m_Description = status.GetDescription();

			if (m_Time > status.GetTime())
			{
				if (m_Time.CompareTo(new DateTime()) != 0) // skip default time
					m_Time = status.GetTime();
			}
		}
		public void Reset()
		{
			m_StatusList.Clear();
			m_Status = 0;
			m_Description = "";
			// The time is left at DateTime's default, not Now. Add and AddErrorsAsWarning treat
			// this value as unset.
			m_Time = new DateTime();
		}


		// Operator overloads
		public static Status operator+( Status statusLH, Status StatusRH )
		{
			// Both operands must be non-null, even though the Status copy constructor accepts
			// null.
			if ( statusLH == null || StatusRH == null )
			{
				throw new ArgumentNullException();
			}

			// The left operand is copied, so this operator leaves both inputs unchanged. The items
			// themselves are shared, not cloned.
			Status lhsCopy = new Status( statusLH );

			lhsCopy.Add( StatusRH );

			return lhsCopy;
		}
		/// <summary>
		/// Unlike Status + Status, this overload changes the left operand in place and returns that
		/// same instance.
		/// </summary>
		public static Status operator+( Status statusLH, StatusItem statusItemRH )
		{
			if ( statusLH == null || statusItemRH == null )
			{
				throw new ArgumentNullException();
			}
			
			statusLH.AddItem( statusItemRH );

			return statusLH;
		}

//	#	#	#	#	#	PRIVATE	#	#	#	#	#	
	

        [DataMember] private List<StatusItem> m_StatusList; 
        [DataMember] private Int32 m_Status;
        [DataMember] private string m_Description;
        [DataMember] private DateTime m_Time;

	public struct ErrorDefinition
	{
		public ErrorDefinition(Int32 errorCode, string errorMessage)
		{
			code = errorCode;
			message = errorMessage;
		}

		public Int32 code;
		public string message;
	}

	//	status bits	//
    [Flags]
    public enum StatusBit : Int32 
    {     
																
		/// <summary>
		/// The values are distinct single bits, so they can be OR-combined into m_Status.
		/// </summary>
		STATUS_BIT_DEBUGINFO = 0x01,				// Debuginfo bit																
        STATUS_BIT_WARNING = 0x02,					// Warning bit																  
        STATUS_BIT_ERROR = 0x04,					// Error bit																  
    }

}

//---------------------------------------------------------------------------------------------------------------

/// <summary>
/// Data structure used to cache a single status item
/// </summary>
[DataContract]
public class StatusItem
{
//	#	#	#	#	#	PUBLIC	#	#	#	#	#

	/// <summary>
	/// Default constructor
	/// </summary>
	public StatusItem() 
	{
		// The message stays null in the default item, and the component is LIB_UNKNOWN, not
		// NOT_DEFINED.
		m_Type = StatusType.STATUS_DEBUGINFO;
		m_ErrorCode = 0;
		m_Component = ComponentType.LIB_UNKNOWN;
	}
	
	/// <summary>
	/// Constructor intended to construct the object with data.
	/// </summary>
	/// <param name="component">The component type (link to the creating component type)</param>
	/// <param name="error">The component specific error code</param>
	/// <param name="message">A human readable error message</param>
	/// <param name="type">The status level type</param>
	public StatusItem(ComponentType component, Int32 error, string message, StatusType type)
	{
		m_Component = component;
		m_ErrorCode = error;
		m_Message = message;
		m_Type = type;
	}

	/// <summary>
	/// Constructor intended to construct the object with data.
	/// </summary>
	/// <param name="component">The component type (link to the creating component type)</param>
	/// <param name="error">The ErrorCode/ErrorMessage data structure</param>
	/// <param name="type">The status level type</param>
	public StatusItem(ComponentType component, Status.ErrorDefinition error, StatusType type)
	{
		m_Component = component;
		m_ErrorCode = error.code;
		m_Message = error.message;
		m_Type = type;
	}
    /// <summary>
    /// Copy constructor
    /// </summary>
    /// <param name="item">The status item to copy from</param>
	public StatusItem(StatusItem item) : this(item.GetComponent(), item.GetErrorCode(), item.GetMessage(), item.GetType()) { }

	public string Message
	{
		get { return GetMessage(); }
	}
	public StatusType Type
	{
		get { return GetType(); }
	}

	/// <summary>
	/// Returns the component specific error code.
	/// </summary>
	public Int32 GetErrorCode() { return m_ErrorCode; }

	/// <summary>
	/// Returns the component type which created the status.
	/// </summary>
	public ComponentType GetComponent() { return m_Component; }

	/// <summary>
	/// Returns the message.
	/// </summary>
	public string GetMessage() { return m_Message; }

	/// <summary>
	/// Returns the status type.
	/// </summary>
	public StatusType GetType() {return m_Type; }

	/// <summary>
	/// Checks whether the item is of type error.
	/// </summary>
	public bool IsError() { return (m_Type == StatusType.STATUS_ERROR); }

	/// <summary>
	/// Checks whether the item is of type warning.
	/// </summary>
	public bool IsWarning() { return (m_Type == StatusType.STATUS_WARNING); }

	/// <summary>
	/// Checks whether the item is of type debuginfo.
	/// </summary>
    public bool IsDebugInfo() { return (m_Type == StatusType.STATUS_DEBUGINFO); }

    /// <summary>
    /// Enum to define the status types.
    /// </summary>
    public enum StatusType : Int32 {
		/// <summary>
		/// These numbers are the level values themselves. They are not the StatusBit masks; for
		/// example, STATUS_ERROR is 2 while its bit is 0x04.
		/// </summary>
		STATUS_DEBUGINFO = 0,
		STATUS_WARNING = 1,
		STATUS_ERROR = 2,
	}
	
	
	
//	#	#	#	#	#	PRIVATE	#	#	#	#	#
    [DataMember]
    private Int32 m_ErrorCode;
    [DataMember]
    private ComponentType m_Component;
    [DataMember]
    private string m_Message;
    [DataMember]
    private StatusType m_Type;

	}
}
