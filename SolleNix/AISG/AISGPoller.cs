/*
 * Polls AISG devices in the background. A one-shot timer fires every 10 seconds, but it does not
 * poll itself: it queues a task on the shared AISGThreadPool, whose worker calls poll on the
 * shared instance. poll walks DeviceTable.Devices and, for each device idle for at least
 * POLL_RATE_MSEC, either reconnects it or calls pollDevice. pollDevice sends an RR frame through
 * the static AISGComm message buffers, shared by all callers, and folds the reply into the
 * device's sequence numbers, alarm lists and status flags. stop waits for a running poll to finish
 * before disposing the timer.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;

namespace SolleNix.AISG
{
	internal class AISGPoller
	{
		public static AISGPoller getSharedInstance() {
			return sharedInstance;
		}

		public const int POLL_RATE_MSEC = 10000;
		private const int TIME_INTERVAL_IN_MILLISECONDS = 10000;

		private Timer timer = null;
		private bool _isBusy = false;

		public int pollDevice(Device device)
		{
			// Skipped devices return 1, the same value as a device that never answers; 0 means a
			// reply was handled.
			if (device.NotResponding || device.Busy) {
				return 1;
			}
			//RRs
			AISGComm.msg_out.address = device.Address;
			AISGComm.msg_out.frameType = (byte)enumFrameType.rr_type;
			AISGComm.msg_out.ackNo = device.AckNo;
			AISGComm.msg_out.seqNo = device.SeqNo;
			AISGComm.msg_out.pf = 1;
			AISGComm.msg_out.parameters = new AISGComm.Identifier();

			// Up to three sends, each waiting 250 ms. Any reply that is neither missing nor
			// garbled ends the loop with retry still above zero, so retry reaches 0 only after
			// three failed attempts.
			int retry = 3;
			while (retry > 0) {
				AISGComm.SendMsgWithTimeOut(device.COMPort, 250);
				if (AISGComm.aisg_no_reply == false && AISGComm.messageGarbled == false) {
					if (AISGComm.msg_in.frameType == (byte)enumFrameType.i_type) {
						int result = AISGComm.decodeMsgIn(device);

						if (AISGComm.CheckErrorInDecodeMsgInResult(result, 32)) {
							// Ack numbers count modulo 8: an AckNo of 7 becomes (7 + 1) & 7 = 0.
							device.AckNo = (byte)((device.AckNo + 1) & 7);
						} else if (AISGComm.CheckErrorInDecodeMsgInResult(result, 16)) {
							device.AckNo = (byte)((device.AckNo + 1) & 7);

							//handle extended response
							if (AISGComm.msg_in.payload.Length > 1) {
								// i is the 1-based subunit, j the index of the first
								// identifier/state pair, and msgLength the shortest payload that
								// holds one pair.
								int i = 1;
								int j = 0;
								int msgLength = 2;
								// For these types the first payload byte names the subunit and
								// pairs start at index 1; for example, payload {2, id, state} on
								// an MRET device updates subunit 2.
								if (device.GetType() == typeof(MRETDevice) || device.GetType() == typeof(TMADevice)
									|| device.GetType() == typeof(RAEDevice) || device.GetType() == typeof(ASDDevice)) {
									//multiple devices per bus
									i = AISGComm.msg_in.payload[0];
									j = 1;
									msgLength = 3;
								}
								for (; j < AISGComm.msg_in.payload.Length; j += 2) {
									// Parsing stops at the first incomplete pair or at a subunit
									// number outside the device's range; pairs already applied
									// stay in place.
									if (AISGComm.msg_in.payload.Length >= msgLength && j + 1 < AISGComm.msg_in.payload.Length && hasSubunit(device, i)) {
										byte identifier = AISGComm.msg_in.payload[j];
										// An Active state adds the identifier to the subunit's
										// alarm list once, and any other state removes it; only
										// SRET, MRET and TMA devices have their lists updated
										// here.
										if (AISGComm.msg_in.payload[j + 1] == (byte)enumAlarm.Active) {
											if (device.GetType() == typeof(SRETDevice) && !((SRETDevice)device).Subunits[i - 1].alarms.Contains(identifier)) {
												((SRETDevice)device).Subunits[i - 1].alarms.Add(identifier);
											} else if (device.GetType() == typeof(MRETDevice) && !((MRETDevice)device).Subunits[i - 1].alarms.Contains(identifier)) {
												((MRETDevice)device).Subunits[i - 1].alarms.Add(identifier);
											} else if (device.GetType() == typeof(TMADevice) && !((TMADevice)device).Subunits[i - 1].alarms.Contains(identifier)) {
												((TMADevice)device).Subunits[i - 1].alarms.Add(identifier);
											}
										} else {
											if (device.GetType() == typeof(SRETDevice) && ((SRETDevice)device).Subunits[i - 1].alarms.Contains(identifier)) {
												((SRETDevice)device).Subunits[i - 1].alarms.Remove(identifier);
											} else if (device.GetType() == typeof(MRETDevice) && ((MRETDevice)device).Subunits[i - 1].alarms.Contains(identifier)) {
												((MRETDevice)device).Subunits[i - 1].alarms.Remove(identifier);
											} else if (device.GetType() == typeof(TMADevice) && ((TMADevice)device).Subunits[i - 1].alarms.Contains(identifier)) {
												((TMADevice)device).Subunits[i - 1].alarms.Remove(identifier);
											}
										}
									} else {
										break;//invalid data length or subunit number
									}
								}
							}
						}

						if (AISGComm.CheckErrorInDecodeMsgInResult(result, 1)) {
							CSLog.AISG.WriteLine("Poller: invalid ack number in response");
						}
						// A sequence mismatch resets the link through device.SNRM instead of only
						// logging, unlike the ack case above.
						if (AISGComm.CheckErrorInDecodeMsgInResult(result, 2)) {
							CSLog.AISG.WriteLine("Poller: invalid seq number in response");
							device.SNRM();
							CSLog.AISG.WriteLine("Poller: Sequence numbers synchronized!");
						}
					} else if (AISGComm.msg_in.frameType == (byte)enumFrameType.rr_type) {
						// An RR reply carries the device's ack number; a nonzero result from
						// syncSeqNo triggers the same SNRM resync.
						if (device.syncSeqNo(AISGComm.msg_in.ackNo) != 0) {
							CSLog.AISG.WriteLine("Poller: Sequence numbers mismatch for device " + device.UniqueID);
							device.SNRM();
							CSLog.AISG.WriteLine("Poller: Sequence numbers synchronized!");
						}
					} else if (AISGComm.msg_in.frameType == (byte)enumFrameType.disc_cmd_type) {
						//disconneced, just set the flag
						device.Disconnected = true;
						CSLog.AISG.WriteLine("device in disconnected state");
					}
					break;
				}
				retry--;
			}
			if (retry == 0) {
				device.NotResponding = true;
				return 1;
			}
			// Only a handled reply restarts the poll clock here; poll restarts it again after
			// every attempt.
			device.PollStopWatch.Restart();
			return 0;
		}

		/// <summary>
		/// Subunit indexes are 1-based, so Subunits[i - 1] is valid when this returns true; device
		/// types without a subunit list accept any index.
		/// </summary>
		private static bool hasSubunit(Device device, int index)
		{
			if (device.GetType() == typeof(SRETDevice)) {
				return index >= 1 && index <= ((SRETDevice)device).Subunits.Count();
			} else if (device.GetType() == typeof(MRETDevice)) {
				return index >= 1 && index <= ((MRETDevice)device).Subunits.Count();
			} else if (device.GetType() == typeof(TMADevice)) {
				return index >= 1 && index <= ((TMADevice)device).Subunits.Count();
			}
			return true;
		}

		public void poll(List<object> args)
		{
			// _isBusy lets stop wait out a poll in progress; args is not used.
			_isBusy = true;
			foreach (Device device in DeviceTable.Devices) {
				long duration = device.PollStopWatch.ElapsedMilliseconds;
				// Each device is visited at most once per POLL_RATE_MSEC of its own stopwatch,
				// whatever the timer rate.
				if (duration >= POLL_RATE_MSEC) {
					if (device.NotResponding && Global.ReconnectIfNotResponding == true) {
						device.connectToBus(enum3GPPRelease.Release_19);
					} else if (device.Busy == false) {
						pollDevice(device);
					}
					// Restarting here also covers busy, reconnected and failed devices, so they
					// wait a full interval before the next try.
					device.PollStopWatch.Restart();
				}
			}
			_isBusy = false;
		}

		/// <summary>
		/// Runs on a timer thread and hands the polling to the worker queue, so the poll runs on
		/// the pool's thread.
		/// </summary>
		private void timer_Tick(object state)
		{
			AISGTask task = new AISGTask();
			task.ClassName = typeof(AISGPoller);
			task.MethodName = "poll";
			task.Args = null;
			AISGThreadPool.getSharedAISGThreadPool().EnqueueTask(task);
			// timer is read once so that stop nulling it meanwhile does no harm, and a dispose
			// that lands in between is absorbed by the catch. Re-arming with period -1 after the
			// enqueue keeps only one tick pending at a time.
			Timer t = timer;
			if (t != null) {
				try {
					t.Change(TIME_INTERVAL_IN_MILLISECONDS, -1);
				} catch (ObjectDisposedException) {
				}
			}
		}

		public void run()
		{
			if (timer == null) {
				// The first tick comes after 10 seconds; calling run again while running does
				// nothing.
				timer = new Timer(new TimerCallback(timer_Tick), null, TIME_INTERVAL_IN_MILLISECONDS, -1);
			}
		}

		public void stop()
		{
			// Waits in 10 ms steps until no poll is in progress, then drops the timer.
			while (_isBusy) {
				Utils.sleep(10);
			}
			Timer t = timer;
			timer = null;
			if (t != null) {
				t.Dispose();
			}
		}

		public bool IsRunning()
		{
			return (timer != null);
		}

		private static AISGPoller sharedInstance = new AISGPoller();

	}
}
