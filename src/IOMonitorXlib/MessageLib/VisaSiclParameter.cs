/*
 * Wraps one traced parameter of a VISA/SICL call and builds its display form from the wrapped
 * ESParameter's type string, its direction flags and the kind of message it came from. A parameter
 * from an enter message supplies the input side, and one from an exit or error message supplies
 * the output side. Merge attaches such an exit parameter so that one object can show both sides.
 * Type strings containing "array" count as arrays, or as byte buffers when they also mention int8
 * or byte. The result is shown as a list-view row or written as XML.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;

namespace Agilent.TMFramework.InstrumentIO.Tracing
{
	internal class VisaSiclParameter
	{
		private ESParameter m_esParameter;

		/// <summary>
		/// Set by Merge. When it is not null, the output type, values and buffer come from this
		/// exit-side parameter rather than the wrapped one.
		/// </summary>
		private VisaSiclParameter m_exitParameter;
		private MessageType m_messageType;

		public VisaSiclParameter(ESParameter parm, MessageType type)
		{
			m_esParameter = parm;
			m_messageType = type;			
		}

		public string Name
		{
			get
			{
				return ESParameter.Name;
			}
		}

		public bool HasReturnValue
		{
			get
			{
				if(ESParameter.IsRetval == true)
					return true;
				else if(IsMerged && MergedExitParameter.ESParameter.IsRetval == true)
					return true;
				else
					return false;
				
			}
		}
		public bool IsArrayIn
		{
			get
			{
				// For example, "array->int32" counts as an array, while "array_int8", or any array
				// type containing "byte", counts as a buffer instead, so IsArrayIn and IsBufferIn
				// never both hold.
				return (TypeIn.ToLower().Contains("array") && !TypeIn.ToLower().Contains("int8") && !TypeIn.ToLower().Contains("byte"));
			}
		}
		public bool IsArrayOut
		{
			get
			{
				return (TypeOut.ToLower().Contains("array") && !TypeOut.ToLower().Contains("int8") && !TypeOut.ToLower().Contains("byte"));
			}
		}

		public bool IsBufferIn
		{
			get
			{
				return (TypeIn.ToLower().Contains("array") && (TypeIn.ToLower().Contains("int8") || TypeIn.ToLower().Contains("byte")));
			}
		}
		public bool IsBufferOut
		{
			get
			{
				return (TypeOut.ToLower().Contains("array") && (TypeOut.ToLower().Contains("int8") || TypeOut.ToLower().Contains("byte")));
			}
		}

		private ESParameter ESParameter
		{
			get
			{
				return m_esParameter;
			}
		}

		private VisaSiclParameter MergedExitParameter
		{
			get
			{
				return m_exitParameter;
			}
		}

		private bool IsMerged
		{
			get
			{
				return MergedExitParameter != null;
			}
		}

		
		private bool IsInParam
		{
			get
			{
				// The input side exists only for parameters of an enter message, so the same
				// ESParameter inside an exit message yields an empty TypeIn.
				return (m_messageType == MessageType.MethodEnter) && (ESParameter.IsInParameter);
			}
		}

		private bool IsOutParam
		{
			get
			{
				// The output side comes only from exit or error messages, so other message kinds
				// have no output side of their own and depend on a merged exit parameter.
				return ((m_messageType == MessageType.MethodExit || m_messageType == MessageType.MethodError) && 
					(ESParameter.IsOutParameter));
			}
		}

		private bool IsMergedOutParam
		{
			get
			{
				return IsMerged && MergedExitParameter.IsOutParam;
			}
		}
		
		private bool IsReturnValue
		{
			get
			{
				return (m_messageType == MessageType.MethodExit || m_messageType == MessageType.MethodError) && ESParameter.IsRetval == true;
			}
		}

		string TypeIn
		{
			get
			{
				if(IsInParam == false)
					return "";
				else
				{
					return ESParameter.Type;
				}
					
			}
		}

		string TypeOut
		{
			get
			{
				if(IsOutParam == true)
					return ESParameter.Type;
				else if(IsMergedOutParam == true)
					return MergedExitParameter.ESParameter.Type;
				else
					return "";
					
			}
		}

		string ScalarTypeIn
		{
			get
			{
				// Strips the array prefix for display: "Array->Int32" becomes "Int32" (7
				// characters removed) and "Array_Int8" becomes "Int8" (6 removed). The prefix
				// check ignores case, but the returned text keeps its case.
				if(TypeIn.ToLower().StartsWith("array->"))
					return TypeIn.Substring(7);
				else if(TypeIn.ToLower().StartsWith("array_"))
					return TypeIn.Substring(6);
				else
					return TypeIn;
			}
		}

		string ScalarTypeOut
		{
			get
			{
				if(TypeOut.ToLower().StartsWith("array->"))
					return TypeOut.Substring(7);
				else if(TypeOut.ToLower().StartsWith("array_"))
					return TypeOut.Substring(6);
				else
					return TypeOut;
			}
		}
		
		bool IsPointerIn
		{
			get
			{
				// Any type mentioning void or pointer is shown with a leading "*" and without the
				// "[]" buffer suffix.
				return (TypeIn.ToLower().Contains("void") || TypeIn.ToLower().Contains("pointer"));
			}
		}

		bool IsPointerOut
		{
			get
			{
				return (TypeOut.ToLower().Contains("void") || TypeOut.ToLower().Contains("pointer"));
			}
		}

		string[] ValuesIn
		{
			get
			{
				if(IsInParam == true)
					return ESParameter.Values;
				else
					return new string[] {};
			}
		}
	
		string[] ValuesOut
		{
			get
			{
				if(IsOutParam == true)
					return ESParameter.Values;
				else if(IsMergedOutParam == true)
					return MergedExitParameter.ESParameter.Values;
				else
					return new string[] {};
			}
		}
	
		string BinHexValueIn
		{
			get
			{
				if(IsInParam == true)
					return ESParameter.BinHexValue;
				else
					return "";
			}

		}
	
		string BinHexValueOut
		{
			get
			{
				if(IsOutParam == true)
					return ESParameter.BinHexValue;
				else if(IsMergedOutParam == true)
					return MergedExitParameter.ESParameter.BinHexValue;
				else
					return "";
			}

		}

		/// <summary>
		/// Only stores the reference, and a second call replaces the first. The merged parameter's
		/// output side is used only if it came from an exit or error message, because
		/// IsMergedOutParam checks that parameter's own IsOutParam.
		/// </summary>
		public void Merge(VisaSiclParameter exitParm)
		{
			m_exitParameter = exitParm;

		}

		public string GetScalarValueForDisplay(bool displayOut)
		{
			bool displayIn = !displayOut;

			if(displayOut)
			{
				if(IsOutParam || IsMergedOutParam)
				{
					// Precondition: the output side holds at least one value, since only element 0
					// is read. A buffer gives no scalar and falls through to the empty result.
					if(!IsBufferOut)
						return ValuesOut[0];
				}
			}
				

			// When output was requested and gave nothing, displayIn is false here, so the result
			// is empty rather than the input value; callers do that fallback themselves.
			if(displayIn && IsInParam && !IsBufferIn)
				return ValuesIn[0];

			return "";

		}


		/// <summary>
		/// Return the array values (either IN or OUT) - the caller must know that we have an array parameter and not a buffer.
		/// </summary>
		/// <returns></returns>
		public string[] GetArrayValues()
		{
			// Must return IN or OUT value for array-type parameters (otherwise should be a buffer)...
			// Assuming we have an array value, return it - otherwise return empty string array.
			if(IsArrayIn)
				return ESParameter.Values;
			
			// Input arrays are checked first, so for an in/out array the input values win.
			if(IsArrayOut)
				return ValuesOut;

			return new string[] {};

		}

		public string GetBinHexValueForDisplay(bool displayOut)
		{
			bool displayIn = !displayOut;

			// We must have a buffer somewhere - should always be called by asking for both
			// and the caller will handle showing blank for no buffer.
			if(displayOut && IsBufferOut)
				return BinHexValueOut;

			if(displayIn && IsBufferIn)
				return BinHexValueIn;

			return "";

		}

		public string DisplayType
		{
			get
			{
				string displayType = "";
				// For example, an in/out int32 parameter merged with its exit counterpart shows
				// "inout: int32/int32", while a return value is labelled by its output type alone.
				if(ESParameter.IsRetval == true)
					displayType = "ret: " + DisplayTypeOut;
				else if(IsInParam && (IsOutParam || IsMergedOutParam))
					displayType = "inout: " + DisplayTypeIn + "/" + DisplayTypeOut;
				else if(IsInParam)
					displayType = "in: " + DisplayTypeIn;
				else if(IsOutParam || IsMergedOutParam)
					displayType = "out: " + DisplayTypeOut;

				return displayType;
			}
		}

		private string DisplayTypeIn
		{
			get
			{
				string displayType = string.Empty;
				if(IsPointerIn)
					displayType += "*";
				displayType += ScalarTypeIn;
				if(!IsPointerIn && IsBufferIn)
					displayType += "[]";
				return displayType;
			}
		}
		
		private string DisplayTypeOut
		{
			get
			{
				string displayType = string.Empty;
				if(IsPointerOut)
					displayType += "*";
				displayType += ScalarTypeOut;
				
				if(!IsPointerOut)
				{
					if(IsBufferOut)
						displayType += "[]";
				}
				return displayType;
			}
		}

		public ListViewItem GetParameterListViewItem()
		{
			ListViewItem viewItem = new ListViewItem();

			viewItem.ImageIndex = 0;
			viewItem.Text = "";
			
			// Name
			viewItem.SubItems.Add(Name);

			// Type, including direction
			viewItem.SubItems.Add(DisplayType);

			// for BufferOut Type parameters, Get the BinHexValue, if any...
			string binHexValue = GetBinHexValueForDisplay(true);
			// The output buffer is tried first and then the input buffer, so an in/out buffer
			// shows its output bytes.
			if(binHexValue == "")
				binHexValue = GetBinHexValueForDisplay(false);

			if(binHexValue != "")
			{
				if(binHexValue.Length > 0)
				{
					binHexValue = MessageUtilities.BinHexToString(binHexValue);
				}
				viewItem.ImageIndex = 1;
				viewItem.Text = "Buffer";
				viewItem.ForeColor = Color.Blue;
				viewItem.SubItems.Add(binHexValue);
				return viewItem;

			}
				// Array?
			string[] values = GetArrayValues();
			if(values.Length > 0)
			{
				viewItem.ImageIndex = 1;
				viewItem.Text = "Array";
				viewItem.ForeColor = Color.Blue;
				// Arrays show only their first element followed by dots; the full list comes from
				// GetArrayValues.
				viewItem.SubItems.Add(values[0] + "......");
				return viewItem;
			}

			// Single values
			binHexValue = GetScalarValueForDisplay(true);
			if(binHexValue == "")
				binHexValue = GetScalarValueForDisplay(false);
			viewItem.SubItems.Add(binHexValue);
			return viewItem;
		}
		public void DumpToXml(XmlTextWriter writer)
		{
			writer.WriteStartElement("Parameter");
			writer.WriteAttributeString("Name", ESParameter.Name);
			writer.WriteAttributeString("RetVal", ESParameter.IsRetval.ToString());
			writer.WriteAttributeString("InParam", ESParameter.IsInParameter.ToString());
			writer.WriteAttributeString("OutParam", ESParameter.IsOutParameter.ToString());
			writer.WriteAttributeString("ParamType", ESParameter.Type);
			DumpValueToXml(writer);
			writer.WriteEndElement();
		}
		/// <summary>
		/// Writes only the wrapped parameter's own data, not a merged exit parameter. A non-empty
		/// BinHex value gives one Element, otherwise each value gets its own Element, and a
		/// parameter with neither gets no children.
		/// </summary>
		private void DumpValueToXml(XmlTextWriter writer)
		{
			if(ESParameter.BinHexValue != "")
			{
				writer.WriteStartElement("Element");
				writer.WriteAttributeString("BinHexValue", ESParameter.BinHexValue);
				writer.WriteEndElement();
			}
			else if(ESParameter.Values.Length > 0)
			{
				foreach(string val in ESParameter.Values)
				{
					writer.WriteStartElement("Element");
					writer.WriteAttributeString("Value", val);
					writer.WriteEndElement();
				}
			}
			writer.Flush();
		}

	}
}
