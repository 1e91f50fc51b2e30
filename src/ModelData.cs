/*
 * Holds one value and notifies subscribers on every set, even an unchanged one; a new subscriber
 * is called at once with the current value.
 */
using UnityEngine;

public class ModelData<T>
{
	public delegate void DataChangedHandler(T data);
	private event DataChangedHandler DataChangedInternal;
	public event DataChangedHandler DataChanged
	{
		add
		{
			DataChangedInternal += value;
			value(data);
		}

		remove
		{
			DataChangedInternal -= value;
		}
	}

	private T data;
	public T Data
	{
		get
		{
			return data;
		}
		set
		{
			data = value;
			
			if(DataChangedInternal != null)
			{
				DataChangedInternal(value);
			}
		}
	}
}
