/*
 * Keeps AISG devices polled in the background from one shared instance. run arms a one-shot timer
 * whose tick queues a task on the shared AISG thread pool and re-arms itself; that pool's worker
 * recognizes the poller class and calls poll, so device traffic happens on the worker thread. poll
 * picks devices whose stopwatch has passed the poll rate and hands them to pollDevice, which sends
 * a poll frame through the static AISGComm message buffers, tries up to three times, and updates
 * the device's ack number, alarm lists, sequence sync and status flags from the reply. stop waits
 * on the busy flag that poll sets before dropping the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Swap_Configuration.AISG
{
    class AISGPoller
    {
        /// <summary>
        /// Null until run creates it and again after stop; IsRunning and the tick's re-arming both
        /// rely on that.
        /// </summary>
        private System.Threading.Timer timer = null;
        /// <summary>
        /// Delay before each tick; the tick re-arms the timer once, so ticks come roughly every 6 s
        /// without overlapping.
        /// </summary>
        private const int TIME_INTERVAL_IN_MILLISECONDS = 6000;        
        /// <summary>
        /// Minimum time a device goes unpolled before poll polls it again; with 6 s ticks, a device
        /// polled at 0 s is next polled at the first tick at or after 40 s, for example 42 s.
        /// </summary>
        public const int POLL_RATE_MSEC = 40000;

        /// <summary>
        /// True while poll runs on the worker thread; stop spins on it so the timer is not torn
        /// down mid-pass.
        /// </summary>
        private bool _isBusy = false;
       
        private static AISGPoller sharedInstance = new AISGPoller();

        public static AISGPoller getSharedInstance()
        {
            return sharedInstance;
        }

        /// <summary>
        /// Returns an InvokeProcedure.enumRetVal as int: no_reply when the device is skipped or
        /// three sends get no clean reply, otherwise no_error, even when the reply was a disconnect
        /// frame or had a bad ack or sequence number.
        /// </summary>
        public int pollDevice(Device device)
        {
            if (device.NotResponding || device.Busy)
            {               
                return (int)InvokeProcedure.enumRetVal.no_reply;
            }
            // Poll the device.
            AISGComm.msg_out.address = device.Address;
            // The outgoing message is static and shared, so these fields hold only until the next
            // writer changes them.
            AISGComm.msg_out.frameType = AISGComm.sFrameType;
            AISGComm.msg_out.ackNo = device.AckNo;
            AISGComm.msg_out.seqNo = device.SeqNo;
            AISGComm.msg_out.pf = 1; // set poll bit
            // An empty identifier makes this a bare supervisory poll carrying the device's current
            // ack and sequence numbers.
            AISGComm.msg_out.parameters = new AISGComm.Identifier();  // no command identifier
            
            int NumberOfRetries = 3;

            while (NumberOfRetries > 0)
            {
                AISGComm.SendMsgWithTimeOut(250);

                // A missing or garbled reply falls through to the retry countdown; any other reply
                // is handled once and ends the loop.
                if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
                {
                    if (AISGComm.msg_in.frameType == AISGComm.iFrameType)
                    {
                        // The result is checked against several decode outcomes in turn, and the
                        // ack and sequence checks below run even after a data or alarm branch.
                        int iRet = AISGComm.decodeMsgIn(device);
						// decodeMsgIn can return many types of results defined on enum enumDecodeErrors                           
                        if (AISGComm.CheckErrorInDecodeMsgInResult(iRet, (int)AISG.enumDecodeErrors.DataResponse))
                        {
                            // Ack numbers wrap modulo 8, so 7 becomes 0.
                            device.AckNo = (Byte)((device.AckNo + 1) & 7);    // increment device's ack no to Rx data response.
                        }
                        else if (AISGComm.CheckErrorInDecodeMsgInResult(iRet, (int)AISG.enumDecodeErrors.AlarmIndication))
                        {
                            device.AckNo = (Byte)((device.AckNo + 1) & 7);    // increment device's ack no to Rx data response.

                            if (AISGComm.msg_in.payload.Length > 1)  // See response data for Get Alarms in page 410 of AISG 2.0
                            {
                                // By default pairs of alarm code and state are read from byte 0
                                // and applied to subunit 1; for MRET and TMA devices byte 0 names
                                // the subunit and pairs start at byte 1. Example: an MRET payload
                                // of 2, 5, 1, 7, 0 adds alarm 5 to and removes alarm 7 from
                                // Subunits[1].
                                int subUnit = 1, dataOffset = 0, Increment = 2;
                                if ((device.GetType() == typeof(MRETDevice) || device.GetType() == typeof(TMADevice)))
                                {
                                    subUnit = AISGComm.msg_in.payload[0];
                                    dataOffset = 1;
                                    Increment = 3;
                                }

                                // A device of none of the three listed types keeps a count of 0,
                                // so its alarm indication is rejected as an invalid subunit.
                                int subUnitCount = 0;
                                if (device.GetType() == typeof(SRETDevice))
                                    subUnitCount = ((SRETDevice)device).Subunits.Count();
                                else if (device.GetType() == typeof(MRETDevice))
                                    subUnitCount = ((MRETDevice)device).Subunits.Count();
                                else if (device.GetType() == typeof(TMADevice))
                                    subUnitCount = ((TMADevice)device).Subunits.Count();

                                // Subunit numbers are 1-based, hence the subUnit - 1 indexing
                                // below; an out-of-range value is logged and the whole payload
                                // ignored.
                                if (subUnit < 1 || subUnit > subUnitCount)
                                {
                                    CSLog.Output.WriteLine("Poller: invalid subunit number in alarm indication");
                                }
                                else
                                for (int i = dataOffset; i + 1 < AISGComm.msg_in.payload.Length && (AISGComm.msg_in.payload.Length >= Increment); i += 2)
                                {
                                    byte alarm = AISGComm.msg_in.payload[i];
                                    // A state of 1 adds the alarm code only if missing; any other
                                    // state removes it if present, so repeated indications leave
                                    // no duplicates.
                                    if (AISGComm.msg_in.payload[i + 1] == 1)  // Alarm ON
                                    {
                                        if (device.GetType() == typeof(SRETDevice) && !((SRETDevice)device).Subunits[subUnit - 1].alarms.Contains(alarm))
                                        {
                                            ((SRETDevice)device).Subunits[subUnit - 1].alarms.Add(alarm);
                                        }
                                        else if (device.GetType() == typeof(MRETDevice) && !((MRETDevice)device).Subunits[subUnit - 1].alarms.Contains(alarm))
                                        {
                                            ((MRETDevice)device).Subunits[subUnit - 1].alarms.Add(alarm);
                                        }
                                        else if (device.GetType() == typeof(TMADevice) && !((TMADevice)device).Subunits[subUnit - 1].alarms.Contains(alarm))
                                        {
                                            ((TMADevice)device).Subunits[subUnit - 1].alarms.Add(alarm);
                                        }
                                    }
                                    else
                                    {
                                        if (device.GetType() == typeof(SRETDevice) && ((SRETDevice)device).Subunits[subUnit - 1].alarms.Contains(alarm))
                                        {
                                            ((SRETDevice)device).Subunits[subUnit - 1].alarms.Remove(alarm);
                                        }
                                        else if (device.GetType() == typeof(MRETDevice) && ((MRETDevice)device).Subunits[subUnit - 1].alarms.Contains(alarm))
                                        {
                                            ((MRETDevice)device).Subunits[subUnit - 1].alarms.Remove(alarm);
                                        }
                                        else if (device.GetType() == typeof(TMADevice) && ((TMADevice)device).Subunits[subUnit - 1].alarms.Contains(alarm))
                                        {
                                            ((TMADevice)device).Subunits[subUnit - 1].alarms.Remove(alarm);
                                        }
                                    }
                                }
                            }
                        }
                        // A bad ack is only logged; the device's numbers are left unchanged.
                        if (AISGComm.CheckErrorInDecodeMsgInResult(iRet, (int)AISG.enumDecodeErrors.InvalidAck))
                            CSLog.Output.WriteLine("Poller: invalid ack number in response");  // Discard the response message.
                        if (AISGComm.CheckErrorInDecodeMsgInResult(iRet, (int)AISG.enumDecodeErrors.InvalidSeq))
                        {
                            CSLog.Output.WriteLine("Poller: invalid seq number in response");
                            device.SNRM();
                            CSLog.Output.WriteLine("Poller: Sequence numbers synchronized!");
                        }
                    }
                    else if (AISGComm.msg_in.frameType == AISGComm.sFrameType)
                    {
                        // A nonzero result from syncSeqNo for the reply's ack number is treated as
                        // a mismatch and resynchronised with SNRM.
                        if (device.syncSeqNo(AISGComm.msg_in.ackNo) != 0)  // Sequence Numbers are not synchronized (mismatch).
                        {
                            CSLog.Output.WriteLine("Poller: Sequence numbers mismatch for device " + device.UniqueID);
                            device.SNRM();
                            CSLog.Output.WriteLine("Poller: Sequence numbers synchronized!");
                        }
                    }
                    else if (AISGComm.msg_in.frameType == AISGComm.uFrameType)
                    {
                        // The call still counts as answered and returns no_error.
                        device.Disconnected = true;
                        CSLog.Output.WriteLine("device in disconnected state");
                    }
                    break;
                }
                --NumberOfRetries;
            }
            // Zero is reached only when all three attempts failed, since a usable reply breaks out
            // with the count still above zero.
            if (NumberOfRetries == 0)  // No response after three attempts.
            {
                device.NotResponding = true;
                return (int)InvokeProcedure.enumRetVal.no_reply;
            }

            // Restarting here makes poll's elapsed-time check measure from the last answered poll.
            device.PollStopWatch.Restart();
            return (int)InvokeProcedure.enumRetVal.no_error;
        }

        /// <summary>
        /// The args parameter is not read; the thread pool passes null.
        /// </summary>
        public void poll(List<object> args)  // polls devices, when the time elapsed since last poll exceeds POLL_RATE_MSEC
        {
            _isBusy = true;

            foreach (Device device in DeviceTable.Devices)
            {
                long timeElapsed = device.PollStopWatch.ElapsedMilliseconds;
                if (timeElapsed >= POLL_RATE_MSEC)
                {
                    // Skipped devices still have their stopwatch restarted below, so they are
                    // looked at again only after another full poll interval.
                    if (!device.NotResponding && !device.Busy)
                    {
                        pollDevice(device);
                    }
                    device.PollStopWatch.Restart();
                }
            }

            _isBusy = false;
        }

        /// <summary>
        /// Runs on a timer thread and does no device work itself; deferring poll to the single pool
        /// worker serialises it with other queued tasks.
        /// </summary>
        private void timer_Tick(Object state)
        {
            //  over ride timer and enqueue an AISGTask instead
            AISGTask task = new AISGTask();
            // The worker matches on the class name alone and calls poll(null), so MethodName and
            // Args go unused for this task.
            task.ClassName = typeof(AISGPoller);
            task.MethodName = "poll";
            task.Args = null;
                      
            
            AISGThreadPool.getSharedAISGThreadPool().EnqueueTask(task);

            // The local copy keeps the null check and Change on the same object if stop clears the
            // field meanwhile.
            System.Threading.Timer t = timer;
            if(t != null)
            {
                // If stop has already disposed the timer, Change throws ObjectDisposedException,
                // which is ignored so the tick chain simply ends.
                try { t.Change(TIME_INTERVAL_IN_MILLISECONDS, System.Threading.Timeout.Infinite); }
                catch (ObjectDisposedException) { }
            }
        }

        public void run() {
            if (timer == null) {
                // Created disarmed and armed on the next line, so the field is assigned before any
                // tick can read it; calling run while a timer exists does nothing.
                timer = new System.Threading.Timer(timer_Tick, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                timer.Change(TIME_INTERVAL_IN_MILLISECONDS, System.Threading.Timeout.Infinite);
            }
        }

        /// <summary>
        /// Waits for a running poll to finish, then disposes the timer, so no pending tick fires.
        /// </summary>
        public void stop()
        {
            while (_isBusy) Utils.sleep(10);
            System.Threading.Timer t = timer;
            // Clearing the field first makes IsRunning false and lets a later run create a fresh
            // timer.
            timer = null;
            if (t != null) t.Dispose();
        }

        public bool IsRunning() {
            return (timer != null);
        }
    }
}
