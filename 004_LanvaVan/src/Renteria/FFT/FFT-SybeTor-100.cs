/*
 * Runs a fast Fourier transform on the embedded side. EFFT sets the direction, copies each complex
 * sample into an embedded long buffer as two interleaved ints, and has the embedded object execute
 * on that buffer's handle. The result is read back only if the processed count it reports equals
 * the input count. HFFT is the host wrapper that creates an EFFT as its embedded object and
 * exposes it.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria.Apk;
using LanvaVan.Maths;

namespace LanvaVan.Renteria.FFT
{
	public class EFFT : EmbObjectBase
	{
		private enum ValueId : int
		{
			FFT_Get_Release = 2,
			FFT_Get_Execute = 3,
			FFT_GetSet_Inverse = 4,
		}

		private enum FFTType : int
		{
			FFT = 0,
			IFFT = 1,
		}

		/// <summary>
		/// Each complex sample takes two slots: the real part at 2i and the imaginary part at 2i+1.
		/// </summary>
		private const int _nrOfComplexParts = 2;
		private const short FFTObjectType = 27;

		internal EFFT(FunctionCallLayer fcl)
			: base(fcl)
		{
			InitializeIndices(FGH.EFFT.GroupId, FGH.EFFT.FunctionId.SetValue, FGH.EFFT.FunctionId.GetValue);
			_handle = CreateEmbeddedObject(FFTObjectType);
		}

		internal List<Complex> Forward(IList<Complex> input)
		{
			// The direction is written to the embedded object before Execute; calling Execute
			// directly reuses whatever direction was last set.
			Inverse = FFTType.FFT;
			return Execute(input);
		}

		internal List<Complex> Execute(IList<Complex> buffer)
		{
			// The buffer is sized at twice the sample count, e.g. 3 samples give 6 slots.
			HLongBufferParameter bufferParameter = new HLongBufferParameter(_nrOfComplexParts * buffer.Count, false);
			int[] rawResult = null;

			try
			{
				bufferParameter.CreateOrAddRefEmbObject(_fcl);
				for (int i = 0; i < buffer.Count; i++)
				{
					// The int casts drop the fractional parts, so 1.7 is sent as 1 and -1.7 as -1.
					bufferParameter.SetHostValue(_nrOfComplexParts * i, (int)buffer[i].Real);
					bufferParameter.SetHostValue(_nrOfComplexParts * i + 1, (int)buffer[i].Imaginary);
				}
				bufferParameter.SyncHostToEmbedded();

				EmbValue bufferHandle = new EmbValue(bufferParameter.Handle);
				EmbValue processedCount = GetValue((int)ValueId.FFT_Get_Execute, bufferHandle);
				// Any other count leaves rawResult null, so the method returns null instead of
				// throwing.
				if (processedCount.IntValue == buffer.Count)
				{
					bufferParameter.SyncEmbeddedToHost();
					rawResult = bufferParameter.ValueAsIntArray;
				}
			}
			finally
			{
				// Runs even when creation, sync or execute throws, so the temporary buffer's
				// connection is always released.
				bufferParameter.ReleaseConnection();
			}

			List<Complex> result = null;
			if (rawResult != null)
			{
				result = new List<Complex>();
				// The pairs are read in the same interleaved order, giving Length/2 complex
				// values.
				for (int i = 0; i < rawResult.Length; i += _nrOfComplexParts)
				{
					result.Add(new Complex(rawResult[i], rawResult[i + 1]));
				}
			}
			return result;
		}

		protected override void ReleaseEmbeddedObjects()
		{
			GetValue((int)ValueId.FFT_Get_Release);
		}

		private FFTType Inverse
		{
			get { return (FFTType)GetValue((int)ValueId.FFT_GetSet_Inverse).IntValue; }
			set
			{
				EmbValue inverseValue = new EmbValue((int)value);
				SetValue((int)ValueId.FFT_GetSet_Inverse, inverseValue);
			}
		}
	}

	[Serializable]
	public class HFFT : HObjectBase
	{
		internal HFFT()
		{
		}

		protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
		{
			return new EFFT(fcl);
		}

		internal EFFT EFFT
		{
			get { return EObjectBase as EFFT; }
		}
	}
}
