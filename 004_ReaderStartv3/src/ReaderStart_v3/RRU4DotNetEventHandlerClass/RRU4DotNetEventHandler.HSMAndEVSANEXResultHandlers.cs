/*
 * Result callbacks for port, LED and version commands, direct bulk EPC reads, configuration
 * passwords, tag authenticate, untraceable and read-buffer operations, and HSM operations each
 * store their arguments in a matching static Data object and then call Release on a matching Event
 * object. Every handler writes all its Data fields before calling Release, so the release comes
 * only after the stored result is complete. Each kind of result has a single static Data slot, so
 * a second callback of the same kind overwrites the values of the first. Array arguments are
 * copied into newly allocated arrays before they are stored, byte arrays with Array.Copy and EPC
 * lists with Copy.
 */
using RRU4DotNet;
using System;

namespace RRU4DotNetEventHandlerClass
{
	static partial class RRU4DotNetEventHandler
	{
		/// <summary>
		/// Stores the result flag and the port the result refers to, so the reader of
		/// DataEVSANEXInitializePort can tell which port it came from.
		/// </summary>
		static private void ResultHandlerEVSANEXInitializePort(CRRU4 rru4, tResultFlag resultFlag, byte port)
		{
			DataEVSANEXInitializePort.RRU4 = rru4;
			DataEVSANEXInitializePort.ResultFlag = resultFlag;
			DataEVSANEXInitializePort.Port = port;
			// Release is the last step, after Port is set; signalling earlier could let the
			// Event's counterpart see the previous result's Port.
			EventEVSANEXInitializePort.Release();
		}

		/// <summary>
		/// The antenna id and antenna count are stored exactly as received, with no range checks.
		/// </summary>
		static private void ResultHandlerEVSANEXGetPortInfo(CRRU4 rru4, tResultFlag resultFlag, byte port, ushort antennaId, byte antennaCount)
		{
			DataEVSANEXGetPortInfo.RRU4 = rru4;
			DataEVSANEXGetPortInfo.ResultFlag = resultFlag;
			DataEVSANEXGetPortInfo.Port = port;
			DataEVSANEXGetPortInfo.AntennaId = antennaId;
			DataEVSANEXGetPortInfo.AntennaCount = antennaCount;
			EventEVSANEXGetPortInfo.Release();
		}

		/// <summary>
		/// The LED number is stored together with the port, so the stored result names both the
		/// port and the LED.
		/// </summary>
		static private void ResultHandlerEVSANEXSetLED(CRRU4 rru4, tResultFlag resultFlag, byte port, byte ledNumber)
		{
			DataEVSANEXSetLED.RRU4 = rru4;
			DataEVSANEXSetLED.ResultFlag = resultFlag;
			DataEVSANEXSetLED.Port = port;
			DataEVSANEXSetLED.LEDNumber = ledNumber;
			EventEVSANEXSetLED.Release();
		}

		/// <summary>
		/// Stores the version as three ushort parts and a uint build number, each kept separately
		/// rather than combined.
		/// </summary>
		static private void ResultHandlerEVSANEXGetSwVersion(CRRU4 rru4, tResultFlag resultFlag, ushort hVer, ushort lVer, ushort subVer, uint build)
		{
			DataEVSANEXGetSwVersion.RRU4 = rru4;
			DataEVSANEXGetSwVersion.ResultFlag = resultFlag;
			DataEVSANEXGetSwVersion.HVer = hVer;
			DataEVSANEXGetSwVersion.LVer = lVer;
			DataEVSANEXGetSwVersion.SubVer = subVer;
			DataEVSANEXGetSwVersion.Build = build;
			EventEVSANEXGetSwVersion.Release();
		}

		/// <summary>
		/// The EPC list goes through Copy, so DataDirectBulkGetEPCs.EPCList is a new outer array
		/// rather than the array passed into the callback.
		/// </summary>
		static private void ResultHandlerDirectBulkGetEPCs(CRRU4 rru4, tResultFlag resultFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
		{
			DataDirectBulkGetEPCs.RRU4 = rru4;
			DataDirectBulkGetEPCs.ResultFlag = resultFlag;
			DataDirectBulkGetEPCs.ExtendedResultFlag = extendedResultFlag;
			DataDirectBulkGetEPCs.EPCList = Copy(epcList);
			EventDirectBulkGetEPCs.Release();
		}

		static private void ResultHandlerSetConfigPassword(CRRU4 rru4, tResultFlag resultFlag)
		{
			DataSetConfigPassword.RRU4 = rru4;
			DataSetConfigPassword.ResultFlag = resultFlag;
			EventSetConfigPassword.Release();
		}

		static private void ResultHandlerEnterConfigPassword(CRRU4 rru4, tResultFlag resultFlag)
		{
			DataEnterConfigPassword.RRU4 = rru4;
			DataEnterConfigPassword.ResultFlag = resultFlag;
			EventEnterConfigPassword.Release();
		}

		/// <summary>
		/// This handler and the other Sync handlers with an EPC list store the result flag, the
		/// extended result flag mask and a copied list.
		/// </summary>
		static public void ResultHandlerSyncAuthenticateAny(CRRU4 rru4, tResultFlag resultFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
		{
			DataSyncAuthenticateAny.RRU4 = rru4;
			DataSyncAuthenticateAny.ResultFlag = resultFlag;
			DataSyncAuthenticateAny.ExtendedResultFlag = extendedResultFlag;
			DataSyncAuthenticateAny.EPCList = Copy(epcList);
			EventSyncAuthenticateAny.Release();
		}

		static private void ResultHandlerSyncAuthenticateSpecific(CRRU4 rru4, tResultFlag resultFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
		{
			DataSyncAuthenticateSpecific.RRU4 = rru4;
			DataSyncAuthenticateSpecific.ResultFlag = resultFlag;
			DataSyncAuthenticateSpecific.ExtendedResultFlag = extendedResultFlag;
			DataSyncAuthenticateSpecific.EPCList = Copy(epcList);
			EventSyncAuthenticateSpecific.Release();
		}

		/// <summary>
		/// ASync operations use two callbacks: this Sync one carries the result flag and the
		/// start/stop heartbeat flag, and has no EPC list.
		/// </summary>
		static private void ResultHandlerASyncAuthenticateAnySync(CRRU4 rru4, tResultFlag resultFlag, tStartStopHeartbeatFlag startStopHeartbeatFlag)
		{
			DataASyncAuthenticateAnySync.RRU4 = rru4;
			DataASyncAuthenticateAnySync.ResultFlag = resultFlag;
			DataASyncAuthenticateAnySync.StartStopHeartbeatFlag = startStopHeartbeatFlag;
			EventASyncAuthenticateAnySync.Release();
		}

		/// <summary>
		/// The ASync callback of the pair carries a coming/going flag in place of a result flag,
		/// along with the extended flags and a copied EPC list.
		/// </summary>
		static private void ResultHandlerASyncAuthenticateAnyASync(CRRU4 rru4, tComingGoingFlag comingGoingFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
		{
			DataASyncAuthenticateAnyASync.RRU4 = rru4;
			DataASyncAuthenticateAnyASync.ComingGoingFlag = comingGoingFlag;
			DataASyncAuthenticateAnyASync.ExtendedResultFlag = extendedResultFlag;
			DataASyncAuthenticateAnyASync.EPCList = Copy(epcList);
			EventASyncAuthenticateAnyASync.Release();
		}

		static private void ResultHandlerSyncUntraceableAny(CRRU4 rru4, tResultFlag resultFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
		{
			DataSyncUntraceableAny.RRU4 = rru4;
			DataSyncUntraceableAny.ResultFlag = resultFlag;
			DataSyncUntraceableAny.ExtendedResultFlag = extendedResultFlag;
			DataSyncUntraceableAny.EPCList = Copy(epcList);
			EventSyncUntraceableAny.Release();
		}

		static private void ResultHandlerSyncUntraceableSpecific(CRRU4 rru4, tResultFlag resultFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
		{
			DataSyncUntraceableSpecific.RRU4 = rru4;
			DataSyncUntraceableSpecific.ResultFlag = resultFlag;
			DataSyncUntraceableSpecific.ExtendedResultFlag = extendedResultFlag;
			DataSyncUntraceableSpecific.EPCList = Copy(epcList);
			EventSyncUntraceableSpecific.Release();
		}

		static private void ResultHandlerASyncUntraceableAnySync(CRRU4 rru4, tResultFlag resultFlag, tStartStopHeartbeatFlag startStopHeartbeatFlag)
		{
			DataASyncUntraceableAnySync.RRU4 = rru4;
			DataASyncUntraceableAnySync.ResultFlag = resultFlag;
			DataASyncUntraceableAnySync.StartStopHeartbeatFlag = startStopHeartbeatFlag;
			EventASyncUntraceableAnySync.Release();
		}

		static private void ResultHandlerASyncUntraceableAnyASync(CRRU4 rru4, tComingGoingFlag comingGoingFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
		{
			DataASyncUntraceableAnyASync.RRU4 = rru4;
			DataASyncUntraceableAnyASync.ComingGoingFlag = comingGoingFlag;
			DataASyncUntraceableAnyASync.ExtendedResultFlag = extendedResultFlag;
			DataASyncUntraceableAnyASync.EPCList = Copy(epcList);
			EventASyncUntraceableAnyASync.Release();
		}

		internal static void ResultHandlerSyncReadBufferAny(CRRU4 rru4, tResultFlag resultFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
		{
			DataSyncReadBufferAny.RRU4 = rru4;
			DataSyncReadBufferAny.ResultFlag = resultFlag;
			DataSyncReadBufferAny.ExtendedResultFlag = extendedResultFlag;
			DataSyncReadBufferAny.EPCList = Copy(epcList);
			EventSyncReadBufferAny.Release();
		}

		static private void ResultHandlerSyncReadBufferSpecific(CRRU4 rru4, tResultFlag resultFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
		{
			DataSyncReadBufferSpecific.RRU4 = rru4;
			DataSyncReadBufferSpecific.ResultFlag = resultFlag;
			DataSyncReadBufferSpecific.ExtendedResultFlag = extendedResultFlag;
			DataSyncReadBufferSpecific.EPCList = Copy(epcList);
			EventSyncReadBufferSpecific.Release();
		}

		static private void ResultHandlerASyncReadBufferAnySync(CRRU4 rru4, tResultFlag resultFlag, tStartStopHeartbeatFlag startStopHeartbeatFlag)
		{
			DataASyncReadBufferAnySync.RRU4 = rru4;
			DataASyncReadBufferAnySync.ResultFlag = resultFlag;
			DataASyncReadBufferAnySync.StartStopHeartbeatFlag = startStopHeartbeatFlag;
			EventASyncReadBufferAnySync.Release();
		}

		static private void ResultHandlerASyncReadBufferAnyASync(CRRU4 rru4, tComingGoingFlag comingGoingFlag, tExtendedResultFlagMask extendedResultFlag, tEPCListEntry[] epcList)
		{
			DataASyncReadBufferAnyASync.RRU4 = rru4;
			DataASyncReadBufferAnyASync.ComingGoingFlag = comingGoingFlag;
			DataASyncReadBufferAnyASync.ExtendedResultFlag = extendedResultFlag;
			DataASyncReadBufferAnyASync.EPCList = Copy(epcList);
			EventASyncReadBufferAnyASync.Release();
		}

		/// <summary>
		/// Allocates a byte array of the same length and copies into it; a zero-length ciphertext
		/// yields an empty stored array.
		/// </summary>
		static private void ResultHandlerHSMEncrypt(CRRU4 rru4, tResultFlag resultFlag, byte[] ciphertext)
		{
			DataHSMEncrypt.RRU4 = rru4;
			DataHSMEncrypt.ResultFlag = resultFlag;
			DataHSMEncrypt.Ciphertext = new byte[ciphertext.Length];
			Array.Copy(ciphertext, DataHSMEncrypt.Ciphertext, ciphertext.Length);
			EventHSMEncrypt.Release();
		}

		static private void ResultHandlerHSMDecrypt(CRRU4 rru4, tResultFlag resultFlag, byte[] plaintext)
		{
			DataHSMDecrypt.RRU4 = rru4;
			DataHSMDecrypt.ResultFlag = resultFlag;
			DataHSMDecrypt.Plaintext = new byte[plaintext.Length];
			Array.Copy(plaintext, DataHSMDecrypt.Plaintext, plaintext.Length);
			EventHSMDecrypt.Release();
		}

		/// <summary>
		/// The random bytes are copied into a new array of the same length before the Event is
		/// released.
		/// </summary>
		static private void ResultHandlerHSMGetRandomData(CRRU4 rru4, tResultFlag resultFlag, byte[] randomData)
		{
			DataHSMGetRandomData.RRU4 = rru4;
			DataHSMGetRandomData.ResultFlag = resultFlag;
			DataHSMGetRandomData.RandomData = new byte[randomData.Length];
			Array.Copy(randomData, DataHSMGetRandomData.RandomData, randomData.Length);
			EventHSMGetRandomData.Release();
		}

		static private void ResultHandlerHSMGetChallenge(CRRU4 rru4, tResultFlag resultFlag, byte[] challenge)
		{
			DataHSMGetChallenge.RRU4 = rru4;
			DataHSMGetChallenge.ResultFlag = resultFlag;
			DataHSMGetChallenge.Challenge = new byte[challenge.Length];
			Array.Copy(challenge, DataHSMGetChallenge.Challenge, challenge.Length);
			EventHSMGetChallenge.Release();
		}

		/// <summary>
		/// Handlers with only a result flag store no payload; the flag is the whole result.
		/// </summary>
		static private void ResultHandlerHSMAuthenticate(CRRU4 rru4, tResultFlag resultFlag)
		{
			DataHSMAuthenticate.RRU4 = rru4;
			DataHSMAuthenticate.ResultFlag = resultFlag;
			EventHSMAuthenticate.Release();
		}

		static private void ResultHandlerHSMSetPublicCertificate(CRRU4 rru4, tResultFlag resultFlag)
		{
			DataHSMSetPublicCertificate.RRU4 = rru4;
			DataHSMSetPublicCertificate.ResultFlag = resultFlag;
			EventHSMSetPublicCertificate.Release();
		}

		static private void ResultHandlerHSMSetWrappingKey(CRRU4 rru4, tResultFlag resultFlag)
		{
			DataHSMSetWrappingKey.RRU4 = rru4;
			DataHSMSetWrappingKey.ResultFlag = resultFlag;
			EventHSMSetWrappingKey.Release();
		}

		static private void ResultHandlerHSMSetAESKey(CRRU4 rru4, tResultFlag resultFlag)
		{
			DataHSMSetAESKey.RRU4 = rru4;
			DataHSMSetAESKey.ResultFlag = resultFlag;
			EventHSMSetAESKey.Release();
		}

		/// <summary>
		/// Copies an EPC list element by element. Each new element gets its own CEPC and its own
		/// copies of the arrays found in it. The outer array always has the same length as the
		/// source.
		/// </summary>
		static private tEPCListEntry[] Copy(this tEPCListEntry[] source)
		{
			// A null list throws before anything is allocated; an empty list returns an empty
			// array.
			if (source == null) throw new ArgumentNullException(nameof(source));
			int length = source.Length;
			tEPCListEntry[] destination = new tEPCListEntry[length];
			for(int x = 0; x < length; ++x)
			{
				// Takes the entry's fields over first; the steps below then replace the reference
				// fields they handle with newly built objects.
				destination[x] = source[x];
				// Rebuilds the EPC object from the value returned by GetEPC rather than keeping
				// the source's CEPC instance.
				destination[x].pEPC = new CEPC(source[x].pEPC.GetEPC());
				// When rguwData is null, the field is left as the first assignment set it; the
				// same holds for the other null checks below.
				if(source[x].rguwData != null)
				{
					destination[x].rguwData = new ushort[source[x].rguwData.Length];
					Array.Copy(source[x].rguwData, destination[x].rguwData, source[x].rguwData.Length);
				}
				// udwMessageLength is copied only when a message array exists, together with a new
				// array of the message's full length.
				if(source[x].stGen2V2Message.rgubMessage != null)
				{
					destination[x].stGen2V2Message.udwMessageLength = source[x].stGen2V2Message.udwMessageLength;
					destination[x].stGen2V2Message.rgubMessage = new byte[source[x].stGen2V2Message.rgubMessage.Length];
					Array.Copy(source[x].stGen2V2Message.rgubMessage, destination[x].stGen2V2Message.rgubMessage, source[x].stGen2V2Message.rgubMessage.Length);
				}
				if(source[x].pstSJ5511Data != null)
				{
					// A ref local writes pstSJ5511Data into the array element itself.
					ref tEPCListEntry epcListEntryTemp = ref destination[x];
					// The execution status and transmission counter are copied, and a ciphertext
					// array of the same length is allocated, to be filled just below.
					epcListEntryTemp.pstSJ5511Data = new tSJ5511Data()
					{
						bExecutionStatus = source[x].pstSJ5511Data.bExecutionStatus,
						bTransmissionCounter = source[x].pstSJ5511Data.bTransmissionCounter,
						rgubCiphertext = new byte[source[x].pstSJ5511Data.rgubCiphertext.Length]
					};
					Array.Copy(source[x].pstSJ5511Data.rgubCiphertext, destination[x].pstSJ5511Data.rgubCiphertext, source[x].pstSJ5511Data.rgubCiphertext.Length);
				}
				// Builds a new result array of the same length. For example, two results holding 3
				// words and null give a new two-element array whose first entry has a new 3-word
				// array and whose second keeps a null rguwData.
				if(source[x].rgstMultiReadDataResult != null)
				{
					destination[x].rgstMultiReadDataResult = new tMultiReadDataResult[source[x].rgstMultiReadDataResult.Length];
					for(int y = 0; y < source[x].rgstMultiReadDataResult.Length; ++y)
					{
						// Each result's tag error code is set on the new array's element before
						// its data words are copied.
						destination[x].rgstMultiReadDataResult[y].enTagErrorCode = source[x].rgstMultiReadDataResult[y].enTagErrorCode;
						if(source[x].rgstMultiReadDataResult[y].rguwData != null)
						{
							destination[x].rgstMultiReadDataResult[y].rguwData = new ushort[source[x].rgstMultiReadDataResult[y].rguwData.Length];
							Array.Copy(source[x].rgstMultiReadDataResult[y].rguwData, destination[x].rgstMultiReadDataResult[y].rguwData, source[x].rgstMultiReadDataResult[y].rguwData.Length);
						}
					}
				}
			}
			// The returned array has one element per source entry, in the same order.
			return destination;
		}
	}
}
