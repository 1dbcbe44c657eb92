/*
 * Builds the static catalog of SQL Server wait types that WaitStatsHelper reads from the shared
 * _waitInfo list. The static constructor creates the list and appends one WaitTypeInfo per wait
 * name, each with a category label, a description and a help link, and then sorts the whole list
 * once. The runtime runs this constructor once, before any static member of the class is first
 * used, so readers of _waitInfo only ever see the finished, sorted list. Category values are plain
 * string literals such as "Lock", "I/O" or "Excluded", so rows group together only when their
 * literals match exactly. Nothing here removes or edits an entry after it is added.
 */
using System;
using System.Collections.Generic;

namespace Melretro.BelreTor.Common.Helpers
{
    static partial class WaitStatsHelper
    {
        /// <summary>
        /// Type initializer for the static class. The runtime calls it exactly once per application
        /// domain, before the first use of any static member. Only one thread runs it; other
        /// threads that touch the type block until it returns. If any statement here throws, the
        /// runtime wraps the exception in a TypeInitializationException. That exception is then
        /// raised on this use and on every later use of WaitStatsHelper for the life of the domain,
        /// so a single failing Add or the final Sort would make the whole helper unusable.
        /// </summary>
        static WaitStatsHelper()
        {
            // A fresh list is assigned before any Add, so _waitInfo is never read as null once
            // initialization finishes. A list built with the parameterless constructor starts with
            // capacity 0. The first Add raises it to 4, the fifth Add doubles it to 8, then to 16,
            // 32 and so on, and each growth copies the backing array. With several hundred rows
            // that comes to only a handful of reallocations.
            _waitInfo = new List<WaitTypeInfo>();

            // ABR is the first row added, but insertion position is not final position. The Sort
            // call at the end of the constructor reorders the list using WaitTypeInfo's own
            // comparison. Category "Other" is the catch-all literal that most rows here use.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "ABR",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });


            // The object initializer first calls WaitTypeInfo's parameterless constructor. It then
            // assigns WaitType, Category, Description and HelpLink in the written order, and only
            // after that passes the object to Add, so the list never holds a half-filled entry.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "ASSEMBLY_LOAD",
                                  Category = "Other",
                                  Description = "Caused when there is exclusive access to assembly loading.",
                                  HelpLink = ""
                              });

            // Description sits on its own continuation line only for width. It is still a single
            // literal with no concatenation, so its value is the same as if it were written on one
            // line.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "ASYNC_DISKPOOL_LOCK",
                                  Category = "Other",
                                  Description =
                                      "Caused when parallel threads that are executing tasks such as file creation or initialization are attempting to synchronize.",
                                  HelpLink = ""
                              });


            // One of the rows labelled "I/O". The literal includes a slash, and IO_COMPLETION and
            // the PAGEIOLATCH_ rows use the same spelling, which is what puts them in one group
            // under exact text comparison.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "ASYNC_IO_COMPLETION",
                                  Category = "I/O",
                                  Description = "Caused when a task is waiting for an asynchronous I/O operation to finish.",
                                  HelpLink = ""
                              });

            // This network-related wait is filed under the generic "Other" label. No category
            // literal in this constructor names networking, so network waits mix with the
            // catch-all group.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "ASYNC_NETWORK_IO",
                                  Category = "Other",
                                  Description = "Caused when network writes are blocked behind the network. Ensure the client is processing server data.",
                                  HelpLink = ""
                              });


            // This row and the next carry almost the same description text. WaitType is the field
            // that tells the two rows apart, not Description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "AUDIT_GROUPCACHE_LOCK",
                                  Category = "Other",
                                  Description = "Caused when there is a wait on a lock that controls access to a special cache. This cache has information on the audits that are being used to audit each audit action group.",
                                  HelpLink = ""
                              });

            // Most WaitType strings here are upper-case words joined by underscores. An exact,
            // case-sensitive comparison against a reported wait name only matches when every
            // character, including the underscores, is the same.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "AUDIT_LOGINCACHE_LOCK",
                                  Category = "Other",
                                  Description = "Caused when there is a wait on a lock that controls access to a special cache.  This cache has information on the audits that are being used to audit each audit action group.",
                                  HelpLink = ""
                              });

            // Audit and Extended Events rows like this one have no category of their own. They
            // share "Other", so grouping by Category puts them together with unrelated waits.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "AUDIT_ON_DEMAND_TARGET_LOCK",
                                  Category = "Other",
                                  Description = "Caused when there is a wait on a lock that ensures single initialization of audit related Extended Event targets.",
                                  HelpLink = ""
                              });

            // List.Add appends in amortized constant time and does not look for an existing entry
            // with the same WaitType. Adding a name a second time anywhere in this constructor
            // would leave two separate rows for it.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "AUDIT_XE_SESSION_MGR",
                                  Category = "Other",
                                  Description = "Caused when there is a wait on a lock that synchronizes the start and stop of audit related Extended Events sessions.",
                                  HelpLink = ""
                              });


            // First row labelled "Backup". DISKIO_SUSPEND further down gets the same literal
            // without the BACKUP name prefix, so this group is defined by the Category text, not
            // by the prefix.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BACKUP",
                                  Category = "Backup",
                                  Description = "Caused when tasks are blocked as part of backup processing.",
                                  HelpLink = ""
                              });

            // Description here is an empty literal. Description lengths in this list therefore
            // range from zero characters up to several sentences, and anything that displays them
            // has to handle both ends of that range.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BACKUP_CLIENTLOCK",
                                  Category = "Backup",
                                  Description = "",
                                  HelpLink = ""
                              });


            // The description literal ends in a space. It is stored exactly as typed, because
            // nothing in this constructor trims or normalizes the text.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BACKUP_OPERATOR",
                                  Category = "Backup",
                                  Description = "Caused when tasks are waiting for a tape mount. ",
                                  HelpLink = ""
                              });

            // BACKUPBUFFER and the next row, BACKUPIO, have character-for-character identical
            // descriptions. Only WaitType distinguishes them.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BACKUPBUFFER",
                                  Category = "Backup",
                                  Description = "Caused when a backup task is either waiting for data, or is waiting for a buffer to store data. This type is typically seen only when a task is waiting for a tape mount.",
                                  HelpLink = ""
                              });

            // Stays in the "Backup" group next to BACKUPBUFFER. Because both rows share the same
            // Description text, they can only be told apart by WaitType.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BACKUPIO",
                                  Category = "Backup",
                                  Description = "Caused when a backup task is either waiting for data, or is waiting for a buffer to store data. This type is typically seen only when a task is waiting for a tape mount.",
                                  HelpLink = ""
                              });

            // Last of the rows whose names start with BACKUP. Its description is several sentences
            // in a single literal and is kept verbatim.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BACKUPTHREAD",
                                  Category = "Backup",
                                  Description = "Caused when a task is waiting for a backup task to finish. Wait times may be long, from several minutes to several hours. If the task that is being waited on is in an I/O process, this type does not indicate a problem.",
                                  HelpLink = ""
                              });


            // First row labelled "Excluded". That literal is used by rows spread across the whole
            // list, so collecting them means filtering every entry on Category. They do not form a
            // contiguous run, unless WaitTypeInfo's comparison happens to sort by category.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BAD_PAGE_PROCESS",
                                  Category = "Excluded",
                                  Description = "Caused when the background suspect page logger is attempting to avoid running more than every five seconds. Excessive suspect pages cause the logger to run frequently.",
                                  HelpLink = ""
                              });


            // The BROKER_ rows start here. Their labels switch between "Other" and "Excluded", so
            // the shared prefix says nothing about which label a given row carries.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BROKER_CONNECTION_RECEIVE_TASK",
                                  Category = "Other",
                                  Description = "Caused when waiting for access to receive a message on a connection endpoint.",
                                  HelpLink = ""
                              });

            // Every Add in this constructor sets all four properties explicitly, including
            // Description and HelpLink. None of the rows leaves a property at the value
            // WaitTypeInfo's constructor gives it.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BROKER_ENDPOINT_STATE_MUTEX",
                                  Category = "Other",
                                  Description = "Caused when contention exists to access the state of a Service Broker connection endpoint.",
                                  HelpLink = ""
                              });

            // Labelled "Excluded", like BROKER_RECEIVE_WAITFOR, BROKER_TASK_STOP, BROKER_TO_FLUSH
            // and BROKER_TRANSMITTER below. The other BROKER_ rows stay under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BROKER_EVENTHANDLER",
                                  Category = "Excluded",
                                  Description = "Caused when a task is waiting in the primary event handler of the Service Broker.",
                                  HelpLink = ""
                              });

            // Back to "Other". Rows are inserted in roughly alphabetical order so the constructor
            // is easy to scan, while the final order comes from the Sort at the end.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BROKER_INIT",
                                  Category = "Other",
                                  Description = "Caused when initializing Service Broker in each active database.",
                                  HelpLink = ""
                              });

            // The trailing space inside the description literal is kept in the stored Description,
            // as with BACKUP_OPERATOR.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BROKER_MASTERSTART",
                                  Category = "Other",
                                  Description = "Caused when a task is waiting for the primary event handler of the Service Broker to start. ",
                                  HelpLink = ""
                              });

            // Labelled "Excluded". The capitalized statement keyword inside the description is
            // ordinary text to the compiler and carries no special meaning here.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BROKER_RECEIVE_WAITFOR",
                                  Category = "Excluded",
                                  Description = "Caused when RECEIVE WAITFOR is waiting. This happens when no messages are ready to be received.",
                                  HelpLink = ""
                              });

            // Each row builds a new, separate WaitTypeInfo, and no instance is shared between
            // rows. Changing a property of one entry at run time therefore leaves the others as
            // they are.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BROKER_REGISTERALLENDPOINTS",
                                  Category = "Other",
                                  Description = "Caused during the initialization of a Service Broker connection endpoint.",
                                  HelpLink = ""
                              });

            // Stays under "Other". Grouping depends only on the Category literal, so moving this
            // row to another group means changing that one word here.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BROKER_SERVICE",
                                  Category = "Other",
                                  Description = "Caused when the Service Broker destination list that is associated with a target service is updated or re-prioritized.",
                                  HelpLink = ""
                              });

            // Category "Other" with a single-sentence description that ends in a space. The Broker
            // rows are added as one uninterrupted block, so their insertion order follows their
            // names.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BROKER_SHUTDOWN",
                                  Category = "Other",
                                  Description = "Caused when there is a planned shutdown of Service Broker. ",
                                  HelpLink = ""
                              });

            // Labelled "Excluded". The description is two sentences in one string, and nothing
            // here splits or reformats it.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BROKER_TASK_STOP",
                                  Category = "Excluded",
                                  Description = "Caused when the Service Broker queue task handler tries to shut down the task. The state check is serialized and must be in a running state beforehand.",
                                  HelpLink = ""
                              });

            // Another "Excluded" BROKER_ row. It sits between BROKER_TASK_STOP and
            // BROKER_TRANSMITTER, which share the same label.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BROKER_TO_FLUSH",
                                  Category = "Excluded",
                                  Description = "Caused when the Service Broker lazy flusher flushes the in-memory transmission objects to a work table.",
                                  HelpLink = ""
                              });

            // Last BROKER_ row labelled "Excluded" in this block. The three BROKER_XMIT_ rows that
            // follow go back to "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BROKER_TRANSMITTER",
                                  Category = "Excluded",
                                  Description = "Caused when the Service Broker transmitter is waiting for work.",
                                  HelpLink = ""
                              });

            // First of three BROKER_XMIT_ rows whose Description and HelpLink are both empty
            // literals. They still use the full four-property initializer, so every entry has the
            // same shape.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BROKER_XMIT_SHUTDOWN",
                                  Category = "Other",
                                  Description = "",
                                  HelpLink = ""
                              });

            // Same empty-text form as BROKER_XMIT_SHUTDOWN; only the WaitType literal differs.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BROKER_XMIT_START",
                                  Category = "Other",
                                  Description = "",
                                  HelpLink = ""
                              });

            // Closes the BROKER_ block. The multi-line layout has no effect on the object
            // produced; only the four assigned values matter.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BROKER_XMIT_TABLE",
                                  Category = "Other",
                                  Description = "",
                                  HelpLink = ""
                              });


            // Category "Other". Nothing here enforces a length or wording rule on Description, so
            // any text placed in the literal is stored as it is.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "BUILTIN_HASHKEY_MUTEX",
                                  Category = "Other",
                                  Description = "Caused when when the instances is started while internal data structures are initializing. Will not occur once the data structures have initialized.",
                                  HelpLink = ""
                              });


            // This description text is reused word for word by many rows in the list, so it cannot
            // identify a wait; WaitType has to.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "CHECK_PRINT_RECORD",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });


            // Labelled "Excluded", as is CHKPT just below, so both checkpoint-related rows drop
            // out of anything that filters on that literal.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "CHECKPOINT_QUEUE",
                                  Category = "Excluded",
                                  Description = "Caused when the checkpoint task is waiting for the next checkpoint request.",
                                  HelpLink = ""
                              });

            // The short name is kept exactly as written. WaitType must match the reported wait
            // name character for character, so it cannot be expanded into a longer form.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "CHKPT",
                                  Category = "Excluded",
                                  Description = "Caused when the checkpoint thread is told that it can start at server startup.",
                                  HelpLink = ""
                              });

            // The description's list of example operations is part of one literal. Inside a
            // regular C# string, commas and parentheses need no escaping; only double quotes and
            // backslashes do.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "CLEAR_DB",
                                  Category = "Other",
                                  Description = "Caused when operations occur that change the state of a database, such as the opening or closing a database.",
                                  HelpLink = ""
                              });


            // The CLR_ rows start here. CLR_SEMAPHORE is the only one of them labelled "Excluded";
            // the rest, and CLRHOST_STATE_ACCESS, use "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "CLR_AUTO_EVENT",
                                  Category = "Other",
                                  Description = "Caused when a task is currently performing common language runtime (CLR) execution and is waiting for a particular autoevent to be initiated. Long waits are typical, and do not indicate a problem.",
                                  HelpLink = ""
                              });

            // Plain "Other" row. Its description reuses the abbreviation introduced in the
            // previous row's text without spelling it out, which matters only if descriptions are
            // shown on their own.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "CLR_CRST",
                                  Category = "Other",
                                  Description = "Caused when a task is currently performing a CLR execution and is waiting to enter a critical area that is currently being used by another task.",
                                  HelpLink = ""
                              });

            // The two-sentence description is stored unchanged as a single Description value.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "CLR_JOIN",
                                  Category = "Other",
                                  Description = "Caused when a task is currently performing a CLR execution and waiting for another task to end. This wait state occurs when there is a join between tasks.",
                                  HelpLink = ""
                              });

            // Same pattern as CLR_AUTO_EVENT: a CLR_ name, the "Other" label and a one-sentence
            // description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "CLR_MANUAL_EVENT",
                                  Category = "Other",
                                  Description = "Caused when a task is currently performing a CLR execution and is waiting for a specific manual event to begin.",
                                  HelpLink = ""
                              });

            // The longest of the CLR_ descriptions. Its length affects only memory, not ordering
            // or grouping.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "CLR_MEMORY_SPY",
                                  Category = "Other",
                                  Description = "Caused when waiting on lock acquisition for a data structure that is used to record all virtual memory allocations that come from CLR. The data structure is locked to maintain its integrity if there is parallel access.",
                                  HelpLink = ""
                              });

            // Category "Other". The name and the label are assigned independently row by row, so
            // the CLR_ prefix implies nothing about grouping.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "CLR_MONITOR",
                                  Category = "Other",
                                  Description = "Caused when a task is performing a CLR execution and is waiting to obtain a lock on the monitor.",
                                  HelpLink = ""
                              });

            // First half of a reader/writer pair. CLR_RWLOCK_WRITER follows with the same category
            // and an equally empty HelpLink literal.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "CLR_RWLOCK_READER",
                                  Category = "Other",
                                  Description = "Caused when a task is performing a CLR execution and is waiting for a reader lock.",
                                  HelpLink = ""
                              });

            // Writer half of the pair. Keeping both rows identical apart from WaitType and the one
            // word in Description keeps them in the same group.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "CLR_RWLOCK_WRITER",
                                  Category = "Other",
                                  Description = "Caused when a task is performing a CLR execution and is waiting for a writer lock.",
                                  HelpLink = ""
                              });

            // The only CLR_ row labelled "Excluded". A filter on that literal removes this row but
            // keeps every other CLR_ wait.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "CLR_SEMAPHORE",
                                  Category = "Excluded",
                                  Description = "Caused when a task is performing a CLR execution and is waiting for a semaphore.",
                                  HelpLink = ""
                              });


            // Back to "Other" right after CLR_SEMAPHORE, so the CLR_ block is not uniform in
            // category.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "CLR_TASK_START",
                                  Category = "Other",
                                  Description = "Caused when waiting for a CLR task to complete startup.",
                                  HelpLink = ""
                              });

            // Inserted after the CLR_ rows. Whether it lands before or after them once the list is
            // sorted depends only on WaitTypeInfo's comparison, not on its position here.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "CLRHOST_STATE_ACCESS",
                                  Category = "Other",
                                  Description = "Caused when a task is waiting acquire exclusive access to the CLR-hosting data structures. This wait type occurs while setting up or tearing down the CLR runtime.",
                                  HelpLink = ""
                              });

            // First row labelled "Memory". The four RESOURCE_SEMAPHORE rows and
            // SOS_RESERVEDMEMBLOCKLIST further down reuse that exact literal.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "CMEMTHREAD",
                                  Category = "Memory",
                                  Description = "Caused when a task is waiting on a thread-safe memory object. The wait time might increase when there is contention caused by multiple tasks trying to allocate memory from the same memory object.",
                                  HelpLink = ""
                              });

            // COMMIT_TABLE, CURSOR and CURSOR_ASYNC form a run of three "Other" rows with empty
            // Description literals.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "COMMIT_TABLE",
                                  Category = "Other",
                                  Description = "",
                                  HelpLink = ""
                              });

            // Name-only row: WaitType is the only value in it that distinguishes it from its
            // neighbours.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "CURSOR",
                                  Category = "Other",
                                  Description = "",
                                  HelpLink = ""
                              });

            // Last of the three empty-description rows, with the same shape as CURSOR above.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "CURSOR_ASYNC",
                                  Category = "Other",
                                  Description = "",
                                  HelpLink = ""
                              });

            // Unlike most rows, HelpLink here holds a local .htm page name that contains a space.
            // Across the list, HelpLink therefore takes three forms: empty literals, local page
            // names like this one and absolute web addresses on the lock rows. Anything that opens
            // it receives the text exactly as written here.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "CXPACKET",
                                  Category = "Other",
                                  Description = "Caused when parallelized query threads have an unequal workload, causing a block on the entire query until the longest-running thread is complete. See help for further discussion.",
                                  HelpLink = "WS Cxpacket.htm"
                              });

            // Back to an empty HelpLink after CXPACKET's page name. Only a handful of rows carry
            // any HelpLink value at all.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "CXROWSET_SYNC",
                                  Category = "Other",
                                  Description = "Caused when a parallel range scan is in progress.",
                                  HelpLink = ""
                              });


            // Category "Other". Abbreviations in descriptions, like the one implied by this name,
            // are left as the text states them and are not expanded in code.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DAC_INIT",
                                  Category = "Other",
                                  Description = "Caused when the dedicated administrator connection is initializing.",
                                  HelpLink = ""
                              });

            // DBMIRROR_ rows begin here. This row and the next share one generic informational
            // description, while the later ones carry specific text.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DBMIRROR_DBM_EVENT",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });

            // Same description literal as DBMIRROR_DBM_EVENT, so the two rows differ only in their
            // WaitType.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DBMIRROR_DBM_MUTEX",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });

            // The only DBMIRROR_ row labelled "Excluded"; its neighbours in this block all use
            // "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DBMIRROR_EVENTS_QUEUE",
                                  Category = "Excluded",
                                  Description = "Caused when database mirroring is waiting for events to process.",
                                  HelpLink = ""
                              });

            // Stays under "Other" even though its description is about the network and throughput.
            // Labels are assigned by hand for each row and are not derived from description
            // content.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DBMIRROR_SEND",
                                  Category = "Other",
                                  Description = "Caused when a task is waiting for a communications backlog at the network layer to clear. This wait indicates that the communications layer is starting to become overloaded and is affecting the database mirroring data throughput.",
                                  HelpLink = ""
                              });

            // Not excluded, unlike DBMIRROR_EVENTS_QUEUE two rows above, so it passes any filter
            // on the "Excluded" literal.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DBMIRROR_WORKER_QUEUE",
                                  Category = "Other",
                                  Description = "Caused when the database mirroring worker task is waiting for more work.",
                                  HelpLink = ""
                              });


            // Uses the DBMIRRORING_ spelling rather than DBMIRROR_. The two prefixes are different
            // strings, so a prefix match on one does not find the other.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DBMIRRORING_CMD",
                                  Category = "Other",
                                  Description = "Caused when a task is waiting for log records to be flushed to disk. This wait is typically held for a long period of time.",
                                  HelpLink = ""
                              });


            // The whole initializer is on one line. The compiler builds the same kind of entry as
            // the multi-line form, with all four properties set.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "DBTABLE", Category = "Other", Description = "", HelpLink = "" });


            // The system view named in the description is plain text inside a string literal. This
            // constructor runs no query.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DEADLOCK_ENUM_MUTEX",
                                  Category = "Other",
                                  Description = "Caused when the deadlock monitor and sys.dm_os_waiting_tasks try to make sure that SQL Server is not running multiple deadlock searches at the same time.",
                                  HelpLink = ""
                              });

            // The description mentions DEADLOCK_ENUM_MUTEX by name only as text. There is no
            // reference between the two WaitTypeInfo objects.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DEADLOCK_TASK_SEARCH",
                                  Category = "Other",
                                  Description =
                                      "Caused when the server is executing queries on top of sys.dm_os_waiting_tasks, and these queries are blocking the deadlock monitor from running deadlock searches. Queries on top of the sys.dm_os_waiting_tasks use DEADLOCK_ENUM_MUTEX and this wait type is only used by the deadlock monitor.",
                                  HelpLink = ""
                              });

            // Short "Other" row whose description mentions both Transact-SQL and CLR. The Category
            // literal ignores both and keeps the catch-all label.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DEBUG",
                                  Category = "Other",
                                  Description = "Caused when Transact-SQL and CLR are debugging for internal synchronization.",
                                  HelpLink = ""
                              });

            // One of the longest descriptions in the list, stored as a single literal. Anything
            // that displays Description has to cope with several sentences of unwrapped text.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DISABLE_VERSIONING",
                                  Category = "Other",
                                  Description = "Caused when SQL Server polls the version transaction manager to see whether the timestamp of the earliest active transaction is later than the timestamp of when the state started changing. If the timestamp is later, all the snapshot transactions that were started before the ALTER DATABASE statement was run have finished. This wait state is used when SQL Server disables versioning by using the ALTER DATABASE statement.",
                                  HelpLink = ""
                              });

            // Joins the "Backup" group even though its name does not start with BACKUP, so
            // matching on the name prefix alone would miss it.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DISKIO_SUSPEND",
                                  Category = "Backup",
                                  Description = "Caused when a task is waiting to access a file when an external backup is active. This is reported for each waiting user process. A count larger than five per user process may indicate that the SNAPSHOT BACKUP is taking too much time to finish.",
                                  HelpLink = ""
                              });


            // Category "Other". The description speaks of the wait time growing while idle, yet
            // the row is not labelled "Excluded"; exclusion depends only on the Category literal.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DISPATCHER_QUEUE_SEMAPHORE",
                                  Category = "Other",
                                  Description = "Caused when a thread from the dispatcher pool is waiting for more work to process. When the dispatcher is idle the wait time will increase.",
                                  HelpLink = ""
                              });


            // Category "Other" with a one-sentence description. Nothing in this constructor checks
            // that a description matches its wait name.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DLL_LOADING_MUTEX",
                                  Category = "Other",
                                  Description = "Caused once while waiting for the XML parser DLL to load.",
                                  HelpLink = ""
                              });


            // The description's statement about exponential growth is text only. No computation in
            // this constructor uses it.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DROPTEMP",
                                  Category = "Other",
                                  Description = "Caused between attempts to drop a temporary object if the previous attempt failed. The wait duration grows exponentially with each failed drop attempt.",
                                  HelpLink = ""
                              });

            // The DTC rows start here, and all six, through DTC_WAITFOR_OUTCOME, use "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DTC",
                                  Category = "Other",
                                  Description = "Caused when tasks are waiting on an event that is used to manage state transition. The manage state transition controls when the recovery of Microsoft Distributed Transaction Coordinator (MS DTC) transactions occurs after SQL Server receives notification that the MS DTC service has become unavailable. This state also describes a task that is waiting when a commit of a MS DTC transaction is initiated by SQL Server and SQL Server is waiting for the MS DTC commit to finish.",
                                  HelpLink = ""
                              });


            // Multi-sentence description in one literal. The DTC_ prefix is shared with the other
            // DTC rows purely by naming.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DTC_ABORT_REQUEST",
                                  Category = "Other",
                                  Description = "Caused in a MS DTC worker session when the session is waiting to take ownership of a MS DTC transaction. After MS DTC owns the transaction, the session can roll back the transaction. Generally, the session will wait for another session that is using the transaction.",
                                  HelpLink = ""
                              });

            // Category "Other". The database named inside the description is text, not a reference
            // the code resolves.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DTC_RESOLVE",
                                  Category = "Other",
                                  Description = "Caused when a recovery task is waiting for the master database in a cross-database transaction so that the task can query the outcome of the transaction.",
                                  HelpLink = ""
                              });

            // DTC row with a short description. Its layout matches its neighbours, so editing one
            // DTC row never affects another.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DTC_STATE",
                                  Category = "Other",
                                  Description = "Caused when a task is waiting for an event that protects changes to the internal MS DTC global state object. This wait should be very short.",
                                  HelpLink = ""
                              });

            // One of the longest DTC descriptions. Like all of them it is a single literal, with
            // no concatenation.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DTC_TMDOWN_REQUEST",
                                  Category = "Other",
                                  Description = "Caused in a MS DTC worker session when SQL Server receives notification that the MS DTC service is not available. The worker waits for the MS DTC recovery process to start. Once the recovery process starts, the worker waits to obtain the outcome of the distributed transaction that the worker is working on. This continues until the connection with the MS DTC service has been reestablished.",
                                  HelpLink = ""
                              });

            // Last DTC_ row in this block; the next rows move on to DUMP_ names.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DTC_WAITFOR_OUTCOME",
                                  Category = "Other",
                                  Description = "Caused when recovery tasks wait for MS DTC to become active to enable the resolution of prepared transactions.",
                                  HelpLink = ""
                              });


            // The description literal ends with a trailing space that is kept in the stored value.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DUMP_LOG_COORDINATOR",
                                  Category = "Other",
                                  Description = "Caused when a main task is waiting for a subtask to generate data. This state does not occur normally. A long wait time indicates an unexpected blockage. ",
                                  HelpLink = ""
                              });

            // Empty Description literal, unlike DUMP_LOG_COORDINATOR just above, which shares most
            // of its name.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DUMP_LOG_COORDINATOR_QUEUE",
                                  Category = "Other",
                                  Description = "",
                                  HelpLink = ""
                              });

            // Category "Other". The description's compatibility note is plain text and is not
            // checked by the code.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "DUMPTRIGGER",
                                  Category = "Other",
                                  Description = "Caused  for informational purposes only. Not supported. Future compatibility is not guaranteed.",
                                  HelpLink = ""
                              });


            // Two-letter wait name kept exactly as written. Its description is the shared generic
            // informational text.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "EC",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });

            // Another row with the shared generic description, so its WaitType is the only value
            // that distinguishes it.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "EE_PMOLOCK",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });

            // Category "Other". The sentence about when this wait occurs is descriptive text only.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "EE_SPECPROC_MAP_INIT",
                                  Category = "Other",
                                  Description = "Caused during the synchronization of internal procedure hash table creation. This wait only occurs during the initial accessing of the hash table after the SQL Server instance starts.",
                                  HelpLink = ""
                              });


            // Paired by name with DISABLE_VERSIONING further up. The two rows are unrelated
            // objects that merely sit apart in insertion order.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "ENABLE_VERSIONING",
                                  Category = "Other",
                                  Description = "Caused when SQL Server waits for all update transactions in this database to finish before declaring the database ready to transition to snapshot isolation allowed state. This state is used when SQL Server enables snapshot isolation by using the ALTER DATABASE statement.",
                                  HelpLink = ""
                              });


            // Category "Other" with a one-sentence description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "ERROR_REPORTING_MANAGER",
                                  Category = "Other",
                                  Description = "Caused during the synchronization of multiple concurrent error log initializations.",
                                  HelpLink = ""
                              });


            // A parallel-query wait under "Other", the same label CXPACKET uses.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "EXCHANGE",
                                  Category = "Other",
                                  Description = "Caused during the synchronization in the query processor exchange iterator during parallel queries.",
                                  HelpLink = ""
                              });

            // The examples in the description, with their parenthesized abbreviation, are part of
            // one literal.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "EXECSYNC",
                                  Category = "Other",
                                  Description = "Caused during parallel queries while synchronizing in query processor in areas not related to the exchange iterator. Examples of such areas are bitmaps, large binary objects (LOBs), and the spool iterator. LOBs may frequently use this wait state.",
                                  HelpLink = ""
                              });

            // Category "Other". Insertion keeps the E rows together, although the final order
            // still comes from Sort.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "EXECUTION_PIPE_EVENT_INTERNAL",
                                  Category = "Other",
                                  Description = "Caused during the synchronization between producer and consumer parts of batch execution that are submitted through the connection context.",
                                  HelpLink = ""
                              });


            // Uses the shared generic informational description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "FAILPOINT",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });


            // The parentheses and abbreviation inside the description are stored verbatim.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "FCB_REPLICA_READ",
                                  Category = "Other",
                                  Description = "Caused when snapshot reads(or a temporary snapshot created by DBCC) sparse file are synchronized.",
                                  HelpLink = ""
                              });

            // Empty Description literal in the middle of the FCB_REPLICA_ rows, whose first and
            // third entries have text.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "FCB_REPLICA_START",
                                  Category = "Other",
                                  Description = "",
                                  HelpLink = ""
                              });

            // Last FCB_REPLICA_ row, with text in the same style as FCB_REPLICA_READ.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "FCB_REPLICA_WRITE",
                                  Category = "Other",
                                  Description = "Caused when snapshot page pushing or pulling of a (or a temporary snapshot created by DBCC) sparse file is synchronized.",
                                  HelpLink = ""
                              });


            // The FS_ rows start here. The numbered items inside the description are inline text,
            // not separate values.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "FS_FC_RWLOCK",
                                  Category = "Other",
                                  Description = "Caused when a wait by the FILESTREAM garbage collector to do either of the following occurs: (1) Disable garbage collection (used by backup and restore). (2) Execute one cycle of the FILESTREAM garbage collector.",
                                  HelpLink = ""
                              });

            // Category "Other". The FILESTREAM rows have no category of their own.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "FS_GARBAGE_COLLECTOR_SHUTDOWN",
                                  Category = "Other",
                                  Description = "Caused when the FILESTREAM garbage collector is waiting for cleanup tasks to be completed.",
                                  HelpLink = ""
                              });

            // The file name inside the description is just text and is not opened or checked.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "FS_HEADER_RWLOCK",
                                  Category = "Other",
                                  Description = "Caused when there is a wait to acquire access to the FILESTREAM header of a FILESTREAM data container to either read or update contents in the FILESTREAM header file (Filestream.hdr).",
                                  HelpLink = ""
                              });

            // Numbered items again appear inline in one literal; splitting them into a list would
            // be up to whatever displays the text.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "FS_LOGTRUNC_RWLOCK",
                                  Category = "Other",
                                  Description = "Caused when there is a wait to acquire access to the FILESTREAM log truncation to do either of the following: (1) Temporarily disable the FILESTREAM log (FSLOG) truncation (used by backup and restore). (2) Execute one cycle of FSLOG truncation.",
                                  HelpLink = ""
                              });


            // FSA_ and FSAGENT come after the FS_ rows. Whether they stay there after Sort depends
            // on WaitTypeInfo's comparison.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "FSA_FORCE_OWN_XACT",
                                  Category = "Other",
                                  Description = "Caused when a FILESTREAM file I/O operation needs to bind to the associated transaction, but the transaction is currently owned by another session.",
                                  HelpLink = ""
                              });

            // Category "Other" with a single-sentence description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "FSAGENT",
                                  Category = "Other",
                                  Description = "Caused when a FILESTREAM file I/O operation is waiting for a FILESTREAM agent resource that is being used by another file I/O operation.",
                                  HelpLink = ""
                              });

            // FSTR_CONFIG_ rows start here. This mutex entry and the reader/writer entry below
            // have separate descriptions.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "FSTR_CONFIG_MUTEX",
                                  Category = "Other",
                                  Description = "Caused when there is a wait for another FILESTREAM feature reconfiguration to be completed.",
                                  HelpLink = ""
                              });

            // Second FSTR_CONFIG_ row, under the same "Other" label.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "FSTR_CONFIG_RWLOCK",
                                  Category = "Other",
                                  Description = "Caused when there is a wait to serialize access to the FILESTREAM configuration parameters.",
                                  HelpLink = ""
                              });


            // The FT_ rows start with one-line, name-only entries. The one-line form builds the
            // same entry as a multi-line initializer.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "FT_COMPROWSET_RWLOCK", Category = "Other", Description = "", HelpLink = "" });

            // Name-only FT_ row; WaitType is its only distinguishing value.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "FT_IFTS_RWLOCK", Category = "Other", Description = "", HelpLink = "" });

            // Labelled "Excluded". The description contains typographic (curly) quote characters
            // rather than ASCII quotes. They need no escaping in C#, but they reach any display
            // only if the source file keeps its non-ASCII characters when saved and compiled.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "FT_IFTS_SCHEDULER_IDLE_WAIT",
                                  Category = "Excluded",
                                  Description = "Caused when a background task processing full-text search requests indicates it is “waiting for work to do:” Unless unexplained FTS issues are occuring, you can safely ignore this wait.",
                                  HelpLink = ""
                              });

            // Another name-only FT_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "FT_IFTSHC_MUTEX", Category = "Other", Description = "", HelpLink = "" });

            // Same empty-text shape as FT_IFTSHC_MUTEX above it.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "FT_IFTSISM_MUTEX", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row; no category other than "Other" is used in the FT_ run except for the
            // scheduler idle row above.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "FT_MASTER_MERGE", Category = "Other", Description = "", HelpLink = "" });

            // Uses the shared generic informational description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "FT_METADATA_MUTEX",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });

            // Two-sentence description in one literal under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "FT_RESTART_CRAWL",
                                  Category = "Other",
                                  Description = "Caused when a full-text crawl needs to restart from a last known good point to recover from a transient failure. The wait allows worker tasks currently working on that population to complete or exit the current step.",
                                  HelpLink = ""
                              });

            // Empty Description between two FT_ rows that have text.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "FT_RESUME_CRAWL", Category = "Other", Description = "", HelpLink = "" });

            // This WaitType contains a space instead of an underscore. Any exact comparison
            // against it has to include the space, or the row will not be matched.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "FULLTEXT GATHERER",
                                  Category = "Other",
                                  Description = "Caused when synchronizing full-text operations.",
                                  HelpLink = ""
                              });


            // Uses the shared generic informational description under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "GUARDIAN",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });


            // HTTP_ rows begin here; this first one has an empty Description literal.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "HTTP_ENDPOINT_COLLCREATE",
                                  Category = "Other",
                                  Description = "",
                                  HelpLink = ""
                              });

            // Category "Other". The description refers to startup only as text.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "HTTP_ENUMERATION",
                                  Category = "Other",
                                  Description = "Caused when the enumeration of HTTP endpoints to start HTTP occurs at startup.",
                                  HelpLink = ""
                              });

            // Last HTTP_ row, also under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "HTTP_START",
                                  Category = "Other",
                                  Description = "Caused when a connection is waiting for HTTP to complete initialization.",
                                  HelpLink = ""
                              });


            // One-line, name-only row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "IMP_IMPORT_MUTEX", Category = "Other", Description = "", HelpLink = "" });

            // Category "Other". This bulk-load I/O wait is not labelled "I/O", since only a few
            // rows use that literal.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "IMPPROV_IOWAIT",
                                  Category = "Other",
                                  Description = "Caused when SQL Server waits for a bulkload I/O to finish.",
                                  HelpLink = ""
                              });


            // One-line, name-only row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "INDEX_USAGE_STATS_MUTEX", Category = "Other", Description = "", HelpLink = "" });


            // Uses the shared generic informational description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "INTERNAL_TESTING",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });


            // Category "Other" with a short description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "IO_AUDIT_MUTEX",
                                  Category = "Other",
                                  Description = "Caused when synchronizing trace event buffers.",
                                  HelpLink = ""
                              });

            // Second row labelled "I/O". Its description mentions PAGEIOLATCH_* as plain text, and
            // those rows carry the same literal, so they share the group.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "IO_COMPLETION",
                                  Category = "I/O",
                                  Description = "Caused when waiting for I/O operations to complete. This wait type generally represents non-data page I/Os. Data page I/O completion waits appear as PAGEIOLATCH_* waits.",
                                  HelpLink = ""
                              });

            // Category "Other" despite the I/O subject of its description. Only the Category
            // literal decides the group.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "IO_RETRY",
                                  Category = "Other",
                                  Description = "Caused when waiting for an I/O operation (read or a write to disk) fails due to insufficient resources. The operation has to try again.",
                                  HelpLink = ""
                              });

            // Uses the shared generic informational description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "IOAFF_RANGE_QUEUE",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });


            // Labelled "Excluded". Its description's remark that long waits are normal is text
            // only; exclusion comes from the literal.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "KSOURCE_WAKEUP",
                                  Category = "Excluded",
                                  Description = "Caused when the service control task is waiting for requests from the Service Control Manager. Long waits are normal.",
                                  HelpLink = ""
                              });


            // One-line initializer that still fills in the generic description text.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "KTM_ENLISTMENT", Category = "Other", Description = "Used for informational purposes only.", HelpLink = "" });

            // Uses the same generic description literal as KTM_ENLISTMENT just above.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "KTM_RECOVERY_MANAGER",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });

            // Third KTM_ row with the same text, so only WaitType separates all three.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "KTM_RECOVERY_RESOLUTION",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });


            // First row labelled "Non-Page Latch". The TRAN_MARKLATCH_ rows near the end use that
            // exact literal, hyphen and capitals included, which is what puts them in one group.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LATCH_DT",
                                  Category = "Non-Page Latch",
                                  Description = "Caused when waiting for a DT (destroy) latch. This does not include buffer latches or transaction mark latches. A listing of LATCH_* waits is available in sys.dm_os_latch_stats. Note that sys.dm_os_latch_stats groups LATCH_NL, LATCH_SH, LATCH_UP, LATCH_EX, and LATCH_DT waits together.",
                                  HelpLink = ""
                              });

            // Name-only LATCH_ row. Its siblings carry long descriptions, but this one's
            // Description is an empty literal.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "LATCH_EX", Category = "Non-Page Latch", Description = "", HelpLink = "" });

            // Same "Non-Page Latch" label and almost the same description as LATCH_DT, with one
            // word changed.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LATCH_KP",
                                  Category = "Non-Page Latch",
                                  Description = "Caused when waiting for a KP (keep) latch. This does not include buffer latches or transaction mark latches. A listing of LATCH_* waits is available in sys.dm_os_latch_stats. Note that sys.dm_os_latch_stats groups LATCH_NL, LATCH_SH, LATCH_UP, LATCH_EX, and LATCH_DT waits together.",
                                  HelpLink = ""
                              });

            // Uses the shared generic informational description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LATCH_NL",
                                  Category = "Non-Page Latch",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });

            // Same description template as LATCH_DT; only the mode word differs.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LATCH_SH",
                                  Category = "Non-Page Latch",
                                  Description = "Caused when waiting for an SH (share) latch. This does not include buffer latches or transaction mark latches. A listing of LATCH_* waits is available in sys.dm_os_latch_stats. Note that sys.dm_os_latch_stats groups LATCH_NL, LATCH_SH, LATCH_UP, LATCH_EX, and LATCH_DT waits together.",
                                  HelpLink = ""
                              });

            // Last of the LATCH_ rows, all under "Non-Page Latch".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LATCH_UP",
                                  Category = "Non-Page Latch",
                                  Description = "Caused when waiting for an UP (update) latch. This does not include buffer latches or transaction mark latches. A listing of LATCH_* waits is available in sys.dm_os_latch_stats. Note that sys.dm_os_latch_stats groups LATCH_NL, LATCH_SH, LATCH_UP, LATCH_EX, and LATCH_DT waits together.",
                                  HelpLink = ""
                              });


            // Labelled "Excluded". The interval written in the description is text, not a value
            // the code uses.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LAZYWRITER_SLEEP",
                                  Category = "Excluded",
                                  Description = "Caused when lazywriter tasks are suspended. This is a measure of the time spent by background tasks that are waiting. This wait can be safely ignored as wait times will cycle as Lazywriter is designed to sleep and wake-up every 1 second.",
                                  HelpLink = ""
                              });


            // Start of the LCK_M_ rows. Every one of them uses the "Lock" label and the same
            // absolute web address as HelpLink, so updating that link means editing each lock row.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LCK_M_BU",
                                  Category = "Lock",
                                  Description = "Caused when a task is waiting to acquire a Bulk Update (BU) lock.",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms190345.aspx"
                              });


            // "Lock" row with the shared web address as HelpLink. Each row stores its own copy of
            // that literal in source.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LCK_M_IS",
                                  Category = "Lock",
                                  Description = "Caused when a task is waiting to acquire an Intent Shared (IS) lock.",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms190345.aspx"
                              });


            // The description literal ends in a trailing space, as most LCK_M_ descriptions do. It
            // is stored as is.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LCK_M_IU",
                                  Category = "Lock",
                                  Description = "Caused when a task is waiting to acquire an Intent Update (IU) lock. ",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms190345.aspx"
                              });


            // Same "Lock" label and HelpLink as the other LCK_M_ rows.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LCK_M_IX",
                                  Category = "Lock",
                                  Description = "Caused when a task is waiting to acquire an Intent Exclusive (IX) lock. ",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms190345.aspx"
                              });


            // The name mixes cases ("RIn"). An ordinal, case-sensitive comparison treats it as
            // different from an all-capitals spelling, so the literal must stay exactly as
            // written. The description literal sits on a continuation line, which does not change
            // its value.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LCK_M_RIn_NL",
                                  Category = "Lock",
                                  Description =
                                      "Caused when a task is waiting to acquire a NULL lock on the current key value, and an Insert Range lock between the current and previous key. ",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms190345.aspx"
                              });


            // Second mixed-case LCK_M_RIn_ row. It shares the "Lock" label and the web address.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LCK_M_RIn_S",
                                  Category = "Lock",
                                  Description =
                                      "Caused when a task is waiting to acquire a shared lock on the current key value, and an Insert Range lock between the current and previous key. ",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms190345.aspx"
                              });


            // Third RIn row, built with the same template as LCK_M_RIn_NL.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LCK_M_RIn_U",
                                  Category = "Lock",
                                  Description =
                                      "Caused when a task is waiting to acquire an Update lock on the current key value, and an Insert Range lock between the current and previous key. ",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms190345.aspx"
                              });


            // Last RIn row; the RS_ and RX_ range-lock rows follow.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LCK_M_RIn_X",
                                  Category = "Lock",
                                  Description =
                                      "Caused when a task is waiting to acquire an Exclusive lock on the current key value, and an Insert Range lock between the current and previous key. ",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms190345.aspx"
                              });


            // First range-lock row of the RS_ form, under "Lock".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LCK_M_RS_S",
                                  Category = "Lock",
                                  Description =
                                      "Caused when a task is waiting to acquire a Shared lock on the current key value, and a Shared Range lock between the current and previous key. ",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms190345.aspx"
                              });


            // Second RS_ row, with the same label and link.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LCK_M_RS_U",
                                  Category = "Lock",
                                  Description =
                                      "Caused when a task is waiting to acquire an Update lock on the current key value, and an Update Range lock between the current and previous key. ",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms190345.aspx"
                              });


            // First RX_ row. Its description has the same structure as the RS_ rows, with
            // different lock words.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LCK_M_RX_S",
                                  Category = "Lock",
                                  Description =
                                      "Caused when a task is waiting to acquire a Shared lock on the current key value, and an Exclusive Range lock between the current and previous key. ",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms190345.aspx"
                              });


            // Second RX_ row, under the same "Lock" label.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LCK_M_RX_U",
                                  Category = "Lock",
                                  Description =
                                      "Caused when a task is waiting to acquire an Update lock on the current key value, and an Exclusive range lock between the current and previous key. ",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms190345.aspx"
                              });


            // Last RX_ row before the plain lock modes.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LCK_M_RX_X",
                                  Category = "Lock",
                                  Description =
                                      "Caused when a task is waiting to acquire an Exclusive lock on the current key value, and an Exclusive Range lock between the current and previous key. ",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms190345.aspx"
                              });


            // Plain shared-lock row, with the shared lock HelpLink.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LCK_M_S",
                                  Category = "Lock",
                                  Description = "Caused when a task is waiting to acquire a Shared lock. ",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms190345.aspx"
                              });


            // Schema lock row under "Lock". Its SCH_ infix is part of the exact WaitType text.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LCK_M_SCH_M",
                                  Category = "Lock",
                                  Description = "Caused when a task is waiting to acquire a Schema Modify lock. ",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms190345.aspx"
                              });


            // Second schema lock row, with the same label and link.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LCK_M_SCH_S",
                                  Category = "Lock",
                                  Description = "Caused when a task is waiting to acquire a Schema Share lock. ",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms190345.aspx"
                              });


            // "Lock" row with the trailing space in its description kept as written.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LCK_M_SIU",
                                  Category = "Lock",
                                  Description = "Caused when a task is waiting to acquire a Shared With Intent Update lock. ",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms190345.aspx"
                              });


            // Same template as LCK_M_SIU above it.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LCK_M_SIX",
                                  Category = "Lock",
                                  Description = "Caused when a task is waiting to acquire a Shared With Intent Exclusive lock. ",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms190345.aspx"
                              });


            // Update lock row under "Lock".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LCK_M_U",
                                  Category = "Lock",
                                  Description = "Caused when a task is waiting to acquire an Update lock. ",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms190345.aspx"
                              });


            // "Lock" row with the shared web address.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LCK_M_UIX",
                                  Category = "Lock",
                                  Description = "Caused when a task is waiting to acquire an Update With Intent Exclusive lock. ",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms190345.aspx"
                              });


            // Last of the LCK_M_ rows. XACTLOCKINFO near the end also uses "Lock" but has an empty
            // HelpLink literal instead of this web address.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LCK_M_X",
                                  Category = "Lock",
                                  Description = "Caused when a task is waiting to acquire an Exclusive lock. ",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms190345.aspx"
                              });


            // First row labelled "Transaction Log", a literal with a space in it that LOGMGR and
            // WRITELOG reuse. HelpLink holds a local .htm page name instead of a web address.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LOGBUFFER",
                                  Category = "Transaction Log",
                                  Description = "Caused when a task is waiting for space in the WRITELOG buffer to store a log record. This wait is typical when there is an I/O botteneck. Look for WRITERLOG waiters and if found the overall problem is an I/O bottleneck on the storage system associated with the transaction log.",
                                  HelpLink = "WS Logbuffer.htm"
                              });

            // Uses the shared generic informational description. It stays under "Other", not
            // "Transaction Log", despite its LOG prefix.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LOGGENERATION",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });


            // Second row labelled "Transaction Log".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LOGMGR",
                                  Category = "Transaction Log",
                                  Description = "Caused when a task is waiting for any outstanding log I/Os to finish before shutting down the log while closing the database.",
                                  HelpLink = ""
                              });

            // Another LOGMGR_ row under "Other". The LOGMGR_ prefix does not decide the label.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LOGMGR_FLUSH",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });

            // Labelled "Excluded". Its description literal sits on a continuation line and ends in
            // a space.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LOGMGR_QUEUE",
                                  Category = "Excluded",
                                  Description =
                                      "Caused when the log writer task is waiting for work requests. You should be able to safely ignore this wait type unless you believe a problem exists in processing log blocks to flush to the transaction log. ",
                                  HelpLink = ""
                              });

            // Category "Other", yet HelpLink is set to a local .htm page name with spaces.
            // Category and HelpLink are independent values.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LOGMGR_RESERVE_APPEND",
                                  Category = "Other",
                                  Description = "Caused when a task is waiting to see whether log truncation frees up log space to enable the task to write a new log record. ",
                                  HelpLink = "WS LOGMGR Reserve.htm"
                              });


            // Category "Other". It is not labelled "Memory", although its description mentions
            // memory.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "LOWFAIL_MEMMGR_QUEUE",
                                  Category = "Other",
                                  Description = "Caused while waiting for memory to be available for use.",
                                  HelpLink = ""
                              });


            // One-line, name-only row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "METADATA_LAZYCACHE_RWLOCK", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "MIRROR_SEND_MESSAGE", Category = "Other", Description = "", HelpLink = "" });

            // Labelled "Excluded". The product version named in its description is text only; no
            // version check happens here.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "MISCELLANEOUS",
                                  Category = "Excluded",
                                  Description = "Used for informational purposes only. This wait is only seen in SQL Server 2000 and is listed as the default wait in the list and isn't used to indicate ay real waiting.",
                                  HelpLink = ""
                              });


            // MSQL_ rows start here. The continuation line only wraps the description literal.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "MSQL_DQ",
                                  Category = "Other",
                                  Description =
                                      "Caused when a task is waiting for a distributed query operation to finish. This is used to detect potential Multiple Active Result Set (MARS) application deadlocks. The wait ends when the distributed query call finishes.",
                                  HelpLink = ""
                              });

            // One-line, name-only MSQL_ row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "MSQL_SYNC_PIPE", Category = "Other", Description = "", HelpLink = "" });

            // Category "Other" with a description on a continuation line.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "MSQL_XACT_MGR_MUTEX",
                                  Category = "Other",
                                  Description =
                                      "Caused when a task is waiting to obtain ownership of the session transaction manager to perform a session level transaction operation.",
                                  HelpLink = ""
                              });

            // Category "Other". The description is two sentences in one literal.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "MSQL_XACT_MUTEX",
                                  Category = "Other",
                                  Description = "Caused during the synchronization of transaction usage. Requests must acquire the mutex before it can use the transaction.",
                                  HelpLink = ""
                              });

            // Last MSQL_ row. Its text repeats the deadlock-detection theme of MSQL_DQ, but the
            // two rows are independent.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "MSQL_XP",
                                  Category = "Other",
                                  Description =
                                      "Caused when a task is waiting for an extended stored procedure to end. SQL Server uses this wait state to detect potential MARS application deadlocks. The wait ends when the extended stored procedure call completes.",
                                  HelpLink = ""
                              });


            // Category "Other" with a description stored in one literal.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "MSSEARCH",
                                  Category = "Other",
                                  Description = "Caused during Full-Text Search calls. This wait ends when the full-text operation completes. It does not indicate contention, but rather the duration of full-text operations.",
                                  HelpLink = ""
                              });

            // A network read wait under the catch-all "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "NET_WAITFOR_PACKET",
                                  Category = "Other",
                                  Description = "Caused when a connection is waiting for a network packet during a network read.",
                                  HelpLink = ""
                              });


            // One-line, name-only row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "NODE_CACHE_MUTEX", Category = "Other", Description = "", HelpLink = "" });

            // The product names in the description are text only.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "OLEDB",
                                  Category = "Other",
                                  Description =
                                      "Caused when SQL Server calls the SQL Server Native Client OLE DB Provider. This wait type indicates the duration of calls to the OLE DB provider.",
                                  HelpLink = ""
                              });


            // Labelled "Excluded". Its description explains long waits as expected.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "ONDEMAND_TASK_QUEUE",
                                  Category = "Excluded",
                                  Description = "Caused when a background task waits for high priority system task requests. A long wait time indicates that there have been no high priority requests to process, and should not cause concern.",
                                  HelpLink = ""
                              });


            // PAGEIOLATCH_ rows start here. Every one of them uses the "I/O" label, and each
            // description follows one template with a different mode word.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PAGEIOLATCH_DT",
                                  Category = "I/O",
                                  Description =
                                      "Caused when a task is waiting on a latch for a buffer that is in an I/O request. The latch request is in Destroy mode. A long wait time may indicate problems with the disk subsystem.",
                                  HelpLink = ""
                              });

            // Second PAGEIOLATCH_ row, same label and template.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PAGEIOLATCH_EX",
                                  Category = "I/O",
                                  Description = "Caused when a task is waiting on a latch for a buffer that is in an I/O request. The latch request is in Exclusive mode. A long wait time may indicate problems with the disk subsystem.",
                                  HelpLink = ""
                              });

            // PAGEIOLATCH_ row for the keep mode, under "I/O".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PAGEIOLATCH_KP",
                                  Category = "I/O",
                                  Description = "Caused when a task is waiting on a latch for a buffer that is in an I/O request. The latch request is in Keep mode. A long wait time may indicate problems with the disk subsystem.",
                                  HelpLink = ""
                              });

            // Uses the shared generic informational description but keeps the "I/O" label like its
            // siblings.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PAGEIOLATCH_NL",
                                  Category = "I/O",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });

            // PAGEIOLATCH_ row for the shared mode, under "I/O".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PAGEIOLATCH_SH",
                                  Category = "I/O",
                                  Description = "Caused when a task is waiting on a latch for a buffer that is in an I/O request. The latch request is in Shared mode. A long wait time may indicate problems with the disk subsystem.",
                                  HelpLink = ""
                              });

            // Last PAGEIOLATCH_ row. The PAGELATCH_ rows below use a different label.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PAGEIOLATCH_UP",
                                  Category = "I/O",
                                  Description = "Caused when a task is waiting on a latch for a buffer that is in an I/O request. The latch request is in Update mode. A long wait time may indicate problems with the disk subsystem.",
                                  HelpLink = ""
                              });


            // PAGELATCH_ rows start here. Each uses "Non-I/O Page Latch", a literal with a slash,
            // hyphen and spaces that must be copied exactly to join this group.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PAGELATCH_DT",
                                  Category = "Non-I/O Page Latch",
                                  Description = "Caused when a task is waiting on a latch for a buffer that is not in an I/O request. The latch request is in Destroy mode.",
                                  HelpLink = ""
                              });

            // Same label and description template as PAGELATCH_DT.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PAGELATCH_EX",
                                  Category = "Non-I/O Page Latch",
                                  Description = "Caused when a task is waiting on a latch for a buffer that is not in an I/O request. The latch request is in Exclusive mode.",
                                  HelpLink = ""
                              });

            // PAGELATCH_ row for the keep mode, under "Non-I/O Page Latch".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PAGELATCH_KP",
                                  Category = "Non-I/O Page Latch",
                                  Description = "Caused when a task is waiting on a latch for a buffer that is not in an I/O request. The latch request is in Keep mode.",
                                  HelpLink = ""
                              });

            // Uses the shared generic informational description but keeps the page-latch label.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PAGELATCH_NL",
                                  Category = "Non-I/O Page Latch",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });

            // PAGELATCH_ row for the shared mode, under the same label.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PAGELATCH_SH",
                                  Category = "Non-I/O Page Latch",
                                  Description = "Caused when a task is waiting on a latch for a buffer that is not in an I/O request. The latch request is in Shared mode.",
                                  HelpLink = ""
                              });

            // Last PAGELATCH_ row under "Non-I/O Page Latch".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PAGELATCH_UP",
                                  Category = "Non-I/O Page Latch",
                                  Description = "Caused when a task is waiting on a latch for a buffer that is not in an I/O request. The latch request is in Update mode.",
                                  HelpLink = ""
                              });


            // Category "Other". The statements named in the description are plain text.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PARALLEL_BACKUP_QUEUE",
                                  Category = "Other",
                                  Description = "Caused when serializing output produced by RESTORE HEADERONLY, RESTORE FILELISTONLY, or RESTORE LABELONLY.",
                                  HelpLink = ""
                              });


            // Empty Description literal under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PERFORMANCE_COUNTERS_RWLOCK",
                                  Category = "Other",
                                  Description = "",
                                  HelpLink = ""
                              });


            // One-line row whose name is used as it stands.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PLACEHOLDER1", Category = "Other", Description = "", HelpLink = "" });

            // One-line row with the same empty shape as the previous one.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PLACEHOLDER2", Category = "Other", Description = "", HelpLink = "" });


            // PREEMPTIVE_ rows start here. Every one of them uses "Other". The first few have
            // descriptions; most later ones have empty Description literals.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PREEMPTIVE_ABR",
                                  Category = "Other",
                                  Description = "Caused when a worker is running coded in a non-SQLOS Sceduling Systems mode.",
                                  HelpLink = ""
                              });

            // PREEMPTIVE_ row with text about writing to an event log. The code here only stores
            // that text.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PREEMPTIVE_AUDIT_ACCESS_EVENTLOG",
                                  Category = "Other",
                                  Description = "Caused when the SQL Server Operating System (SQLOS) scheduler switches to preemptive mode to write an audit event to the Windows event log.",
                                  HelpLink = ""
                              });

            // Same description template as the previous row, naming a different log.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PREEMPTIVE_AUDIT_ACCESS_SECLOG",
                                  Category = "Other",
                                  Description = "Caused when the SQLOS scheduler switches to preemptive mode to write an audit event to the Windows Security log.",
                                  HelpLink = ""
                              });

            // First of three PREEMPTIVE_CLOSEBACKUP rows. Each is a separate entry despite the
            // shared prefix.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PREEMPTIVE_CLOSEBACKUPMEDIA",
                                  Category = "Other",
                                  Description = "Caused when the SQLOS scheduler switches to preemptive mode to close backup media.",
                                  HelpLink = ""
                              });

            // Second PREEMPTIVE_CLOSEBACKUP row, with the same label and template.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PREEMPTIVE_CLOSEBACKUPTAPE",
                                  Category = "Other",
                                  Description = "Caused when the SQLOS scheduler switches to preemptive mode to close a tape backup device.",
                                  HelpLink = ""
                              });

            // Third PREEMPTIVE_CLOSEBACKUP row.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PREEMPTIVE_CLOSEBACKUPVDIDEVICE",
                                  Category = "Other",
                                  Description = "Caused when the SQLOS scheduler switches to preemptive mode to close a virtual backup device.",
                                  HelpLink = ""
                              });

            // Category "Other" with a short preemptive-mode description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PREEMPTIVE_CLUSAPI_CLUSTERRESOURCECONTROL",
                                  Category = "Other",
                                  Description = "Caused when the SQLOS scheduler switches to preemptive mode to perform Windows failover cluster operations.",
                                  HelpLink = ""
                              });

            // First PREEMPTIVE_COM_ row; it still has a description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PREEMPTIVE_COM_COCREATEINSTANCE",
                                  Category = "Other",
                                  Description = "Caused when the SQLOS scheduler switches to preemptive mode to create a COM object.",
                                  HelpLink = ""
                              });

            // From here the PREEMPTIVE_COM_ rows are one-line initializers with empty Description
            // and HelpLink literals.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_COGETCLASSOBJECT", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row: WaitType is the only field that identifies it.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_CREATEACCESSOR", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_COM_ name-only row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_DELETEROWS", Category = "Other", Description = "", HelpLink = "" });

            // Same shape as the neighbouring rows. Adding a description later means changing only
            // this literal.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_GETCOMMANDTEXT", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row. As with every row, Add does not check for an existing entry with the
            // same WaitType.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_GETDATA", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_COM_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_GETNEXTROWS", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row. Its final position is decided by Sort.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_GETRESULT", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_COM_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_GETROWSBYBOOKMARK", Category = "Other", Description = "", HelpLink = "" });

            // First of the PREEMPTIVE_COM_LB rows, which continue through
            // PREEMPTIVE_COM_LBWRITEAT.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_LBFLUSH", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_COM_LB row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_LBLOCKREGION", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_COM_LB row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_LBREADAT", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row in the LB run.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_LBSETSIZE", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row. The WaitType literal must match the reported wait name exactly.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_LBSTAT", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_COM_LB row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_LBUNLOCKREGION", Category = "Other", Description = "", HelpLink = "" });

            // Last of the PREEMPTIVE_COM_LB rows.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_LBWRITEAT", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_COM_ row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_QUERYINTERFACE", Category = "Other", Description = "", HelpLink = "" });

            // First of several PREEMPTIVE_COM_RELEASE names. Because WaitType matching is exact,
            // this shorter name does not match the longer ones that follow.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_RELEASE", Category = "Other", Description = "", HelpLink = "" });

            // Longer PREEMPTIVE_COM_RELEASE name, a distinct string from the previous row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_RELEASEACCESSOR", Category = "Other", Description = "", HelpLink = "" });

            // Another PREEMPTIVE_COM_RELEASE variant, under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_RELEASEROWS", Category = "Other", Description = "", HelpLink = "" });

            // Last PREEMPTIVE_COM_RELEASE variant.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_RELEASESESSION", Category = "Other", Description = "", HelpLink = "" });

            // Name-only PREEMPTIVE_COM_ row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_RESTARTPOSITION", Category = "Other", Description = "", HelpLink = "" });

            // Start of a pair whose first name is a prefix of the second. The two are still
            // separate literals.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_SEQSTRMREAD", Category = "Other", Description = "", HelpLink = "" });

            // Longer name of the pair that begins on the previous row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_SEQSTRMREADANDWRITE", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_SETDATAFAILURE", Category = "Other", Description = "", HelpLink = "" });

            // First of two PREEMPTIVE_COM_SETPARAMETER names.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_SETPARAMETERINFO", Category = "Other", Description = "", HelpLink = "" });

            // Second PREEMPTIVE_COM_SETPARAMETER name.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_SETPARAMETERPROPERTIES", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_COM_STRM rows start here and run through PREEMPTIVE_COM_STRMUNLOCKREGION.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_STRMLOCKREGION", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_COM_STRM row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_STRMSEEKANDREAD", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_COM_STRM row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_STRMSEEKANDWRITE", Category = "Other", Description = "", HelpLink = "" });

            // Name-only PREEMPTIVE_COM_STRM row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_STRMSETSIZE", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_COM_STRM row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_STRMSTAT", Category = "Other", Description = "", HelpLink = "" });

            // Last PREEMPTIVE_COM_ row in this run.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_COM_STRMUNLOCKREGION", Category = "Other", Description = "", HelpLink = "" });

            // Name-only PREEMPTIVE_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_CONSOLEWRITE", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_CREATEPARAM", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row. It is a separate entry from the DEBUG row added earlier, because the
            // WaitType strings differ.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_DEBUG", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_DFS rows start here; there are eight of them, all name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_DFSADDLINK", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_DFS row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_DFSLINKEXISTCHECK", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_DFS row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_DFSLINKHEALTHCHECK", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_DFS row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_DFSREMOVELINK", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_DFS row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_DFSREMOVEROOT", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_DFS row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_DFSROOTFOLDERCHECK", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_DFS row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_DFSROOTINIT", Category = "Other", Description = "", HelpLink = "" });

            // Last of the eight PREEMPTIVE_DFS rows.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_DFSROOTSHARECHECK", Category = "Other", Description = "", HelpLink = "" });

            // Six PREEMPTIVE_DTC_ rows start here. They are not linked to the DTC rows added
            // earlier; only the names are similar.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_DTC_ABORT", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_DTC_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_DTC_ABORTREQUESTDONE", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_DTC_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_DTC_BEGINTRANSACTION", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_DTC_ row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_DTC_COMMITREQUESTDONE", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_DTC_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_DTC_ENLIST", Category = "Other", Description = "", HelpLink = "" });

            // Last of the six PREEMPTIVE_DTC_ rows.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_DTC_PREPAREREQUESTDONE", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row. Its file-size wording is unrelated to PREEMPTIVE_OS_GETFILESIZE
            // further down, which is a different literal.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_FILESIZEGET", Category = "Other", Description = "", HelpLink = "" });

            // Three PREEMPTIVE_FSAOLEDB_ rows start here.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_FSAOLEDB_ABORTTRANSACTION", Category = "Other", Description = "", HelpLink = "" });

            // Second PREEMPTIVE_FSAOLEDB_ row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_FSAOLEDB_COMMITTRANSACTION", Category = "Other", Description = "", HelpLink = "" });

            // Third PREEMPTIVE_FSAOLEDB_ row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_FSAOLEDB_STARTTRANSACTION", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_FSRECOVER_UNCONDITIONALUNDO", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row. PREEMPTIVE_SETRMINFO appears later as a separate entry.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_GETRMINFO", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_LOCKMONITOR", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_MSS_RELEASE", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_ODBCOPS", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OLE_UNINIT", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OLEDB_ rows start here; there are ten of them through
            // PREEMPTIVE_OLEDB_SETPROPERTIES.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OLEDB_ABORTORCOMMITTRAN", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OLEDB_ row. Its name is a distinct string from the longer
            // ABORTORCOMMITTRAN name above.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OLEDB_ABORTTRAN", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OLEDB_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OLEDB_GETDATASOURCE", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OLEDB_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OLEDB_GETLITERALINFO", Category = "Other", Description = "", HelpLink = "" });

            // First of two PREEMPTIVE_OLEDB_GETPROPERT names.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OLEDB_GETPROPERTIES", Category = "Other", Description = "", HelpLink = "" });

            // Second PREEMPTIVE_OLEDB_GETPROPERT name.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OLEDB_GETPROPERTYINFO", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OLEDB_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OLEDB_GETSCHEMALOCK", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OLEDB_ row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OLEDB_JOINTRANSACTION", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OLEDB_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OLEDB_RELEASE", Category = "Other", Description = "", HelpLink = "" });

            // Last of the ten PREEMPTIVE_OLEDB_ rows.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OLEDB_SETPROPERTIES", Category = "Other", Description = "", HelpLink = "" });

            // No underscore between OLEDB and OPS, so a prefix match on the PREEMPTIVE_OLEDB_ form
            // does not include this row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OLEDBOPS", Category = "Other", Description = "", HelpLink = "" });

            // The long PREEMPTIVE_OS_ run starts here. Every PREEMPTIVE_OS_ row is under "Other",
            // and most are name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_ACCEPTSECURITYCONTEXT", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_ACQUIRECREDENTIALSHANDLE", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_AUTHENTICATIONOPS", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_AUTHORIZATIONOPS", Category = "Other", Description = "", HelpLink = "" });

            // Multi-line layout only because the name is long. The entry has the same shape as the
            // one-line rows around it.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PREEMPTIVE_OS_AUTHZGETINFORMATIONFROMCONTEXT",
                                  Category = "Other",
                                  Description = "",
                                  HelpLink = ""
                              });

            // Another long PREEMPTIVE_OS_ name in multi-line layout, with empty text fields.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PREEMPTIVE_OS_AUTHZINITIALIZECONTEXTFROMSID",
                                  Category = "Other",
                                  Description = "",
                                  HelpLink = ""
                              });

            // Third multi-line PREEMPTIVE_OS_ row. The layout choice has no effect on the data.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PREEMPTIVE_OS_AUTHZINITIALIZERESOURCEMANAGER",
                                  Category = "Other",
                                  Description = "",
                                  HelpLink = ""
                              });

            // Back to one-line PREEMPTIVE_OS_ rows.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_BACKUPREAD", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_CLOSEHANDLE", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_CLUSTEROPS", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_COMOPS", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_COMPLETEAUTHTOKEN", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_COPYFILE", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_CREATEDIRECTORY", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_CREATEFILE", Category = "Other", Description = "", HelpLink = "" });

            // First of three PREEMPTIVE_OS_CRYPT names.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_CRYPTACQUIRECONTEXT", Category = "Other", Description = "", HelpLink = "" });

            // Second PREEMPTIVE_OS_CRYPT name.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_CRYPTIMPORTKEY", Category = "Other", Description = "", HelpLink = "" });

            // Third PREEMPTIVE_OS_CRYPT name.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_CRYPTOPS", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_DECRYPTMESSAGE", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_DELETEFILE", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_DELETESECURITYCONTEXT", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row. Its name shares a start with the next row but is a separate
            // string.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_DEVICEIOCONTROL", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_DEVICEOPS", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_DIRSVC_NETWORKOPS", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_DISCONNECTNAMEDPIPE", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_DOMAINSERVICESOPS", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_DSGETDCNAME", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row. It is separate from the PREEMPTIVE_DTC_ rows above, even though
            // the names are alike.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_DTCOPS", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_ENCRYPTMESSAGE", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_FILEOPS", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_FINDFILE", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_FLUSHFILEBUFFERS", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_FORMATMESSAGE", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_FREECREDENTIALSHANDLE", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_FREELIBRARY", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_GENERICOPS", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_GETADDRINFO", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_GETCOMPRESSEDFILESIZE", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_GETDISKFREESPACE", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_GETFILEATTRIBUTES", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row. It is a shorter, separate string from
            // PREEMPTIVE_OS_GETCOMPRESSEDFILESIZE above.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_GETFILESIZE", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_GETLONGPATHNAME", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_GETPROCADDRESS", Category = "Other", Description = "", HelpLink = "" });

            // Multi-line layout again, only because of the long name.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PREEMPTIVE_OS_GETVOLUMENAMEFORVOLUMEMOUNTPOINT",
                                  Category = "Other",
                                  Description = "",
                                  HelpLink = ""
                              });

            // PREEMPTIVE_OS_ row whose name overlaps the previous one without matching it exactly.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_GETVOLUMEPATHNAME", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_INITIALIZESECURITYCONTEXT", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_LIBRARYOPS", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_LOADLIBRARY", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_LOGONUSER", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_LOOKUPACCOUNTSID", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_MESSAGEQUEUEOPS", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_MOVEFILE", Category = "Other", Description = "", HelpLink = "" });

            // First of several PREEMPTIVE_OS_NET names.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_NETGROUPGETUSERS", Category = "Other", Description = "", HelpLink = "" });

            // Multi-line PREEMPTIVE_OS_NET row; the layout follows from the long name.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PREEMPTIVE_OS_NETLOCALGROUPGETMEMBERS",
                                  Category = "Other",
                                  Description = "",
                                  HelpLink = ""
                              });

            // PREEMPTIVE_OS_NET row, one-line again.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_NETUSERGETGROUPS", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_NET row that extends the previous name. It is a separate literal.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_NETUSERGETLOCALGROUPS", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_NET row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_NETUSERMODALSGET", Category = "Other", Description = "", HelpLink = "" });

            // Shorter of two PREEMPTIVE_OS_NETVALIDATEPASSWORDPOLICY names.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_NETVALIDATEPASSWORDPOLICY", Category = "Other", Description = "", HelpLink = "" });

            // Longer variant in multi-line layout. It does not match the previous row under exact
            // comparison.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PREEMPTIVE_OS_NETVALIDATEPASSWORDPOLICYFREE",
                                  Category = "Other",
                                  Description = "",
                                  HelpLink = ""
                              });

            // PREEMPTIVE_OS_ row, one-line.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_OPENDIRECTORY", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_PIPEOPS", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_PROCESSOPS", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_QUERYREGISTRY", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_QUERYSECURITYCONTEXTTOKEN", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_REMOVEDIRECTORY", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_REPORTEVENT", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_REVERTTOSELF", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_RSFXDEVICEOPS", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_SECURITYOPS", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_SERVICEOPS", Category = "Other", Description = "", HelpLink = "" });

            // First of three PREEMPTIVE_OS_SET file rows.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_SETENDOFFILE", Category = "Other", Description = "", HelpLink = "" });

            // Second PREEMPTIVE_OS_SET file row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_SETFILEPOINTER", Category = "Other", Description = "", HelpLink = "" });

            // Third PREEMPTIVE_OS_SET file row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_SETFILEVALIDDATA", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_SETNAMEDSECURITYINFO", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_SQLCLROPS", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_SQMLAUNCH", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_VERIFYSIGNATURE", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row. It is separate from the PREEMPTIVE_VSS_ rows further down.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_VSSOPS", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_WAITFORSINGLEOBJECT", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_OS_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_WINSOCKOPS", Category = "Other", Description = "", HelpLink = "" });

            // Shorter of two PREEMPTIVE_OS_WRITEFILE names.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_WRITEFILE", Category = "Other", Description = "", HelpLink = "" });

            // Longer PREEMPTIVE_OS_WRITEFILE variant, a distinct string.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_WRITEFILEGATHER", Category = "Other", Description = "", HelpLink = "" });

            // Last PREEMPTIVE_OS_ row. The next Add follows without a blank line, which has no
            // effect on the result.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_OS_WSASETLASTERROR", Category = "Other", Description = "", HelpLink = "" });
            // Back to PREEMPTIVE_ rows without the OS_ infix, all still under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_REENLIST", Category = "Other", Description = "", HelpLink = "" });

            // Name-only PREEMPTIVE_ row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_RESIZELOG", Category = "Other", Description = "", HelpLink = "" });

            // First of a PREEMPTIVE_ROLLFORWARD pair.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_ROLLFORWARDREDO", Category = "Other", Description = "", HelpLink = "" });

            // Second of the PREEMPTIVE_ROLLFORWARD pair.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_ROLLFORWARDUNDO", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_SB_STOPENDPOINT", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_SERVER_STARTUP", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row; PREEMPTIVE_GETRMINFO, added earlier, is a separate entry.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_SETRMINFO", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_SHAREDMEM_GETDATA", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_SNIOPEN", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row. It is separate from the SOSHOST_ rows near the end.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_SOSHOST", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_ row that carries the generic informational description instead of an
            // empty literal.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PREEMPTIVE_SOSTESTING",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });

            // Name-only row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_STARTRM", Category = "Other", Description = "", HelpLink = "" });

            // First of two PREEMPTIVE_STREAMFCB_ rows.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_STREAMFCB_CHECKPOINT", Category = "Other", Description = "", HelpLink = "" });

            // Second PREEMPTIVE_STREAMFCB_ row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_STREAMFCB_RECOVER", Category = "Other", Description = "", HelpLink = "" });

            // Another PREEMPTIVE_ row with the generic informational description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PREEMPTIVE_STRESSDRIVER",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });

            // Same generic description as the previous row.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PREEMPTIVE_TESTING",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });

            // Name-only row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_TRANSIMPORT", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_UNMARSHALPROPAGATIONTOKEN", Category = "Other", Description = "", HelpLink = "" });

            // First of two PREEMPTIVE_VSS_ rows.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_VSS_CREATESNAPSHOT", Category = "Other", Description = "", HelpLink = "" });

            // Second PREEMPTIVE_VSS_ row. Its name extends the previous one but is its own
            // literal.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_VSS_CREATEVOLUMESNAPSHOT", Category = "Other", Description = "", HelpLink = "" });

            // Eight PREEMPTIVE_XE_ rows start here, all name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_XE_CALLBACKEXECUTE", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_XE_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_XE_DISPATCHER", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_XE_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_XE_ENGINEINIT", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_XE_ row with empty text fields.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_XE_GETTARGETSTATE", Category = "Other", Description = "", HelpLink = "" });

            // PREEMPTIVE_XE_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_XE_SESSIONCOMMIT", Category = "Other", Description = "", HelpLink = "" });

            // First of two PREEMPTIVE_XE_TARGET names.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_XE_TARGETFINALIZE", Category = "Other", Description = "", HelpLink = "" });

            // Second PREEMPTIVE_XE_TARGET name.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_XE_TARGETINIT", Category = "Other", Description = "", HelpLink = "" });

            // Last of the eight PREEMPTIVE_XE_ rows.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "PREEMPTIVE_XE_TIMERRUN", Category = "Other", Description = "", HelpLink = "" });

            // No underscore after XE here, so a prefix match on PREEMPTIVE_XE_ leaves this row
            // out. It carries the generic informational description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PREEMPTIVE_XETESTING",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });

            // HelpLink holds an absolute web address that differs from the one shared by the lock
            // rows. It is the only such address outside the "Lock" group.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "PRINT_ROLLBACK_PROGRESS",
                                  Category = "Other",
                                  Description = "Caused while waiting for user processes to end in a database that has been transitioned by using the ALTER DATABASE termination clause. ",
                                  HelpLink = "http://msdn.microsoft.com/en-us/library/ms174269.aspx"
                              });


            // One-line, name-only row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "QNMANAGER_ACQUIRE", Category = "Other", Description = "", HelpLink = "" });

            // The description is on a continuation line. Its stated acceptable duration is text
            // and is not used by any code here.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "QPJOB_KILL",
                                  Category = "Other",
                                  Description =
                                      "Caused when a asynchronous automatic statistics update is canceled by a call to KILL as the update was starting to run. The terminating thread is suspended, waiting for it to start listening for KILL commands. An acceptable value is less than one second.",
                                  HelpLink = ""
                              });

            // The companion QPJOB_ row, also under "Other", with its description stored as one
            // literal.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "QPJOB_WAITFOR_ABORT",
                                  Category = "Other",
                                  Description =
                                      "Caused when an asynchronous automatic statistics update is canceled by a call to KILL when it was running. The update has now completed but is suspended until the terminating thread message coordination is complete. This is an ordinary but rare state, and should be very short. An acceptable value is less than one second.",
                                  HelpLink = ""
                              });

            // Category "Other". It is not "Memory", although the description concerns memory
            // grants; only the literal decides.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "QRY_MEM_GRANT_INFO_MUTEX",
                                  Category = "Other",
                                  Description =
                                      "Caused when Query Execution memory management tries to control access to a static grant information list. This state lists information about the current granted and waiting memory requests and is a simple access control state. There should never be a long wait on this state.",
                                  HelpLink = ""
                              });

            // Uses the generic informational description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "QUERY_ERRHDL_SERVICE_DONE",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });

            // Long name with the description on a continuation line, under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "QUERY_EXECUTION_INDEX_SORT_EVENT_OPEN",
                                  Category = "Other",
                                  Description =
                                      "Caused when offline create index builds are run in parallel, and the different worker threads that are sorting synchronize access to the sort files.",
                                  HelpLink = ""
                              });

            // QUERY_NOTIFICATION_ rows start here.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "QUERY_NOTIFICATION_MGR_MUTEX",
                                  Category = "Other",
                                  Description = "Caused  during synchronization of the garbage collection queue in the Query Notification Manager.",
                                  HelpLink = ""
                              });

            // Second QUERY_NOTIFICATION_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "QUERY_NOTIFICATION_SUBSCRIPTION_MUTEX",
                                  Category = "Other",
                                  Description = "Caused during state synchronization for transactions in Query Notifications.",
                                  HelpLink = ""
                              });

            // Third QUERY_NOTIFICATION_ row.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "QUERY_NOTIFICATION_TABLE_MGR_MUTEX",
                                  Category = "Other",
                                  Description = "Caused during internal synchronization within the Query Notification Manager.",
                                  HelpLink = ""
                              });

            // Last QUERY_NOTIFICATION_ row, with the generic informational description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "QUERY_NOTIFICATION_UNITTEST_MUTEX",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });

            // The diagnostic-settings condition in the description is text only and is not
            // checked.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "QUERY_OPTIMIZER_PRINT_MUTEX",
                                  Category = "Other",
                                  Description =
                                      "Caused during synchronization of query optimizer diagnostic output production. This wait type only occurs if diagnostic settings have been enabled under direction of Microsoft Product Support.",
                                  HelpLink = ""
                              });

            // Uses the generic informational description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "QUERY_TRACEOUT",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });

            // Same generic description. It differs from QUERY_ERRHDL_SERVICE_DONE only in
            // WaitType.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "QUERY_WAIT_ERRHDL_SERVICE",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });


            // Category "Other" with a single-sentence description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "RECOVER_CHANGEDB",
                                  Category = "Other",
                                  Description = "Caused during synchronization of database status in warm standby database.",
                                  HelpLink = ""
                              });


            // REPL_ rows start here. The description sits on a continuation line.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "REPL_CACHE_ACCESS",
                                  Category = "Other",
                                  Description =
                                      "Caused during synchronization on a replication article cache. During these waits, the replication log reader stalls, and data definition language (DDL) statements on a published table are blocked.",
                                  HelpLink = ""
                              });


            // One-line, name-only REPL_ row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "REPL_HISTORYCACHE_ACCESS", Category = "Other", Description = "", HelpLink = "" });

            // REPL_ row with a two-sentence description in one literal.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "REPL_SCHEMA_ACCESS",
                                  Category = "Other",
                                  Description =
                                      "Caused during synchronization of replication schema version information. This state exists when DDL statements are executed on the replicated object, and when the log reader builds or consumes versioned schema based on DDL occurrence.",
                                  HelpLink = ""
                              });

            // Name-only REPL_ row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "REPL_TRANHASHTABLE_ACCESS", Category = "Other", Description = "", HelpLink = "" });

            // REPLICA_ is a different prefix from REPL_, so matching the shorter prefix would also
            // catch this row.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "REPLICA_WRITES",
                                  Category = "Other",
                                  Description = "Caused when a task is waiting for completion of page writes to database snapshots or DBCC replicas.",
                                  HelpLink = ""
                              });

            // Category "Other" with a description on a continuation line.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "REQUEST_DISPENSER_PAUSE",
                                  Category = "Other",
                                  Description =
                                      "Caused when a task is waiting for all outstanding I/O to complete, so that I/O to a file can be frozen for snapshot backup.",
                                  HelpLink = ""
                              });


            // Labelled "Excluded". The note in its description about long totals is text only.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "REQUEST_FOR_DEADLOCK_SEARCH",
                                  Category = "Excluded",
                                  Description = "Caused when the deadlock monitor waits to start the next deadlock search. This wait is expected between deadlock detections, and lengthy total waiting time on this resource does not indicate a problem.",
                                  HelpLink = ""
                              });


            // Category "Other". The setting named in the description is text, not a configuration
            // value read here.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "RESMGR_THROTTLED",
                                  Category = "Other",
                                  Description = "Caused when a new request comes in and is throttled based on the GROUP_MAX_REQUESTS setting.",
                                  HelpLink = ""
                              });

            // Labelled "Excluded", unlike the RESOURCE_SEMAPHORE rows that follow.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "RESOURCE_QUEUE",
                                  Category = "Excluded",
                                  Description = "Caused during synchronization of various internal resource queues.",
                                  HelpLink = ""
                              });

            // First of four RESOURCE_SEMAPHORE rows labelled "Memory".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "RESOURCE_SEMAPHORE",
                                  Category = "Memory",
                                  Description = "Caused when a query memory request cannot be granted immediately due to other concurrent queries. Long waits and wait times may indicate excessive number of concurrent queries, or excessive memory request amounts.",
                                  HelpLink = ""
                              });

            // Longer RESOURCE_SEMAPHORE name, also "Memory". Exact comparison keeps it separate
            // from the previous row.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "RESOURCE_SEMAPHORE_MUTEX",
                                  Category = "Memory",
                                  Description = "Caused when a query waits for its request for a thread reservation to be fulfilled. The wait also occurs when synchronizing query compile and memory grant requests.",
                                  HelpLink = ""
                              });

            // Third RESOURCE_SEMAPHORE row under "Memory".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "RESOURCE_SEMAPHORE_QUERY_COMPILE",
                                  Category = "Memory",
                                  Description = "Caused when the number of concurrent query compilations reaches a throttling limit. High waits and wait times may indicate excessive compilations, recompiles, or uncachable plans.",
                                  HelpLink = ""
                              });

            // Last RESOURCE_SEMAPHORE row under "Memory". Its long description is a single literal
            // on a continuation line.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "RESOURCE_SEMAPHORE_SMALL_QUERY",
                                  Category = "Memory",
                                  Description =
                                      "Caused when memory request by a small query cannot be granted immediately due to other concurrent queries. Wait time should not exceed more than a few seconds, because the server transfers the request to the main query memory pool if it fails to grant the requested memory within a few seconds. High waits may indicate an excessive number of concurrent small queries while the main memory pool is blocked by waiting queries.",
                                  HelpLink = ""
                              });

            // RFS_ rows start here, all one-line and name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "RFS_MSGPUMP", Category = "Other", Description = "", HelpLink = "" });

            // Second RFS_ row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "RFS_NOTIFYTHREAD", Category = "Other", Description = "", HelpLink = "" });

            // Third RFS_ row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "RFS_STARTUP", Category = "Other", Description = "", HelpLink = "" });

            // Name-only row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "RG_RECONFIG", Category = "Other", Description = "", HelpLink = "" });


            // Category "Other" with a single-sentence description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SEC_DROP_TEMP_KEY",
                                  Category = "Other",
                                  Description = "Caused after a failed attempt to drop a temporary security key before a retry attempt.",
                                  HelpLink = ""
                              });

            // The abbreviation in the description is stored as written.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SECURITY_MUTEX",
                                  Category = "Other",
                                  Description = "Caused when there is a wait for mutexes that control access to the global list of Extensible Key Management (EKM) cryptographic providers and the session-scoped list of EKM sessions.",
                                  HelpLink = ""
                              });

            // Category "Other" with a short description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SEQUENTIAL_GUID",
                                  Category = "Other",
                                  Description = "Caused when a new sequential GUID is being obtained.",
                                  HelpLink = ""
                              });

            // Category "Other". Its description is one sentence.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SERVER_IDLE_CHECK",
                                  Category = "Other",
                                  Description = "Caused when synchronization of SQL Server instance idle status when a resource monitor is attempting to declare a SQL Server instance as idle or trying to wake up.",
                                  HelpLink = ""
                              });

            // Category "Other" with a short description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SHUTDOWN",
                                  Category = "Other",
                                  Description = "Caused when a shutdown statement waits for active connections to exit.",
                                  HelpLink = ""
                              });

            // SLEEP_ rows start here. Their labels vary between "Other" and "Excluded".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SLEEP_BPOOL_FLUSH",
                                  Category = "Other",
                                  Description = "Caused when a checkpoint is throttling the issuance of new I/Os in order to avoid flooding the disk subsystem.",
                                  HelpLink = ""
                              });

            // SLEEP_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SLEEP_DBSTARTUP",
                                  Category = "Other",
                                  Description = "Caused during database startup while waiting for all databases to recover.",
                                  HelpLink = ""
                              });

            // SLEEP_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SLEEP_DCOMSTARTUP",
                                  Category = "Other",
                                  Description = "Caused once at most during SQL Server instance startup while waiting for DCOM initialization to complete.",
                                  HelpLink = ""
                              });

            // SLEEP_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SLEEP_MSDBSTARTUP",
                                  Category = "Other",
                                  Description = "Caused when SQL Trace waits for the msdb database to complete startup.",
                                  HelpLink = ""
                              });

            // SLEEP_ row labelled "Excluded".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SLEEP_SYSTEMTASK",
                                  Category = "Excluded",
                                  Description = "Caused during the start of a background task while waiting for tempdb to complete startup.",
                                  HelpLink = ""
                              });

            // Another "Excluded" SLEEP_ row.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SLEEP_TASK",
                                  Category = "Excluded",
                                  Description = "Caused when a task sleeps while waiting for a generic event to occur.",
                                  HelpLink = ""
                              });

            // SLEEP_ row back under "Other", even though its description resembles
            // SLEEP_SYSTEMTASK's.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SLEEP_TEMPDBSTARTUP",
                                  Category = "Other",
                                  Description = "Caused when a task waits for tempdb to complete startup.",
                                  HelpLink = ""
                              });

            // SNI_ rows start here, all under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SNI_CRITICAL_SECTION",
                                  Category = "Other",
                                  Description = "Caused when internal synchronization within SQL Server networking components.",
                                  HelpLink = ""
                              });

            // One-line, name-only SNI_ row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "SNI_HTTP_ACCEPT", Category = "Other", Description = "", HelpLink = "" });

            // The digit in this name is part of the exact WaitType string.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SNI_HTTP_WAITFOR_0_DISCON",
                                  Category = "Other",
                                  Description = "Caused when a SQL Server shutdown occurs while waiting for outstanding HTTP connections to exit.",
                                  HelpLink = ""
                              });

            // SNI_ row with a two-sentence description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SNI_LISTENER_ACCESS",
                                  Category = "Other",
                                  Description = "Caused when waiting for non-uniform memory access (NUMA) nodes to update state change. The access to state change is serialized.",
                                  HelpLink = ""
                              });

            // Last SNI_ row.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SNI_TASK_COMPLETION",
                                  Category = "Other",
                                  Description = "Caused when there is a wait for all tasks to finish during a NUMA node state change.",
                                  HelpLink = ""
                              });


            // First of two SOAP_ rows.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOAP_READ",
                                  Category = "Other",
                                  Description = "Caused when waiting for an HTTP network read to complete.",
                                  HelpLink = ""
                              });

            // Second SOAP_ row, with the same template as SOAP_READ.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOAP_WRITE",
                                  Category = "Other",
                                  Description = "Caused when waiting for an HTTP network write to complete.",
                                  HelpLink = ""
                              });

            // SOS_ rows start here, mostly under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOS_CALLBACK_REMOVAL",
                                  Category = "Other",
                                  Description = "Caused when performing synchronization on a callback list in order to remove a callback. It is not expected for this counter to change after server initialization is completed.",
                                  HelpLink = ""
                              });

            // SOS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOS_DISPATCHER_MUTEX",
                                  Category = "Other",
                                  Description = "Caused when internal synchronization of the dispatcher pool. This includes when the pool is being adjusted.",
                                  HelpLink = ""
                              });

            // SOS_ row under "Other". Its description text matches SOS_RESERVEDMEMBLOCKLIST's
            // further down.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOS_LOCALALLOCATORLIST",
                                  Category = "Other",
                                  Description = "Caused when internal synchronization in the SQL Server memory manager occurs.",
                                  HelpLink = ""
                              });

            // SOS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOS_MEMORY_USAGE_ADJUSTMENT",
                                  Category = "Other",
                                  Description = "Caused when memory usage is being adjusted among pools.",
                                  HelpLink = ""
                              });

            // SOS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOS_OBJECT_STORE_DESTROY_MUTEX",
                                  Category = "Other",
                                  Description = "Caused when internal synchronization in memory pools destroys objects from the pool.",
                                  HelpLink = ""
                              });

            // SOS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOS_PROCESS_AFFINITY_MUTEX",
                                  Category = "Other",
                                  Description = "Caused when synchronizing access to process affinity settings.",
                                  HelpLink = ""
                              });

            // The only SOS_ row labelled "Memory".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOS_RESERVEDMEMBLOCKLIST",
                                  Category = "Memory",
                                  Description = "Caused when internal synchronization in the SQL Server memory manager occurs.",
                                  HelpLink = ""
                              });

            // SOS_ row under "Other", with the description on a continuation line.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOS_SCHEDULER_YIELD",
                                  Category = "Other",
                                  Description =
                                      "Caused when a task voluntarily yields the scheduler for other tasks to execute. During this wait the task is waiting for its quantum to be renewed.",
                                  HelpLink = ""
                              });

            // SOS_ row under "Other". Its description mentions trace files only as text.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOS_SMALL_PAGE_ALLOC",
                                  Category = "Other",
                                  Description = "Caused when the allocation and freeing of memory that is managed by some memory objects. You can safely ignore this wait if there are no unexplained problems with SQLTrace files not getting written to the disk properly.",
                                  HelpLink = ""
                              });

            // HelpLink holds a local .htm page name, as on CXPACKET and LOGBUFFER.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOS_STACKSTORE_INIT_MUTEX",
                                  Category = "Other",
                                  Description = "Caused during the synchronization of internal store initialization.",
                                  HelpLink = "WS SOS Stackstore.htm"
                              });

            // SOS_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOS_SYNC_TASK_ENQUEUE_EVENT",
                                  Category = "Other",
                                  Description = "Caused when tasks are started in a synchronous manner. Most tasks in SQL Server are started in an asynchronous manner, in which control returns to the starter immediately after the task request has been placed on the work queue.",
                                  HelpLink = ""
                              });

            // SOS_ row under "Other". It is not "Memory", whatever its description says about
            // memory.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOS_VIRTUALMEMORY_LOW",
                                  Category = "Other",
                                  Description = "Caused when a memory allocation waits for a resource manager to free up virtual memory.",
                                  HelpLink = ""
                              });

            // SOSHOST_ rows start here, all under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOSHOST_EVENT",
                                  Category = "Other",
                                  Description = "Caused when a hosted component, such as CLR, waits on a SQL Server event synchronization object.",
                                  HelpLink = ""
                              });

            // SOSHOST_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOSHOST_INTERNAL",
                                  Category = "Other",
                                  Description = "Caused during synchronization of memory manager callbacks used by hosted components, such as the CLR.",
                                  HelpLink = ""
                              });

            // SOSHOST_ row with the same template as SOSHOST_EVENT.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOSHOST_MUTEX",
                                  Category = "Other",
                                  Description = "Caused when a hosted component, such as the CLR, waits on a SQL Server mutex synchronization object.",
                                  HelpLink = ""
                              });

            // SOSHOST_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOSHOST_RWLOCK",
                                  Category = "Other",
                                  Description = "Caused when a hosted component, such as the CLR, waits on a SQL Server reader-writer synchronization object.",
                                  HelpLink = ""
                              });

            // SOSHOST_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOSHOST_SEMAPHORE",
                                  Category = "Other",
                                  Description = "Caused when a hosted component, such as the CLR, waits on a SQL Server semaphore synchronization object.",
                                  HelpLink = ""
                              });

            // SOSHOST_ row with a two-sentence description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOSHOST_SLEEP",
                                  Category = "Other",
                                  Description = "Caused when a hosted task sleeps while waiting for a generic event to occur. Hosted tasks are used by hosted components such as the CLR.",
                                  HelpLink = ""
                              });

            // SOSHOST_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOSHOST_TRACELOCK",
                                  Category = "Other",
                                  Description = "Caused during synchronization of access to trace streams.",
                                  HelpLink = ""
                              });

            // Last SOSHOST_ row.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SOSHOST_WAITFORDONE",
                                  Category = "Other",
                                  Description = "Caused when a hosted component, such as the CLR, waits for a task to complete.",
                                  HelpLink = ""
                              });

            // SQLCLR_ rows start here, all under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SQLCLR_APPDOMAIN",
                                  Category = "Other",
                                  Description = "Caused when the CLR waits for an application domain to complete startup.",
                                  HelpLink = ""
                              });

            // SQLCLR_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SQLCLR_ASSEMBLY",
                                  Category = "Other",
                                  Description = "Caused when waiting for access to the loaded assembly list in the appdomain.",
                                  HelpLink = ""
                              });

            // SQLCLR_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SQLCLR_DEADLOCK_DETECTION",
                                  Category = "Other",
                                  Description = "Caused when the CLR waits for deadlock detection to complete.",
                                  HelpLink = ""
                              });

            // Last SQLCLR_ row. Its description has two sentences.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SQLCLR_QUANTUM_PUNISHMENT",
                                  Category = "Other",
                                  Description = "Caused when a CLR task is throttled because it has exceeded its execution quantum. This throttling is done in order to reduce the effect of this resource-intensive task on other tasks.",
                                  HelpLink = ""
                              });

            // SQLSORT_ pair starts here. Both rows share one description text.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SQLSORT_NORMMUTEX",
                                  Category = "Other",
                                  Description = "Caused during internal synchronization, while initializing internal sorting structures.",
                                  HelpLink = ""
                              });

            // Second SQLSORT_ row, with the same description as SQLSORT_NORMMUTEX.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SQLSORT_SORTMUTEX",
                                  Category = "Other",
                                  Description = "Caused during internal synchronization, while initializing internal sorting structures.",
                                  HelpLink = ""
                              });

            // The SQLTRACE_ rows in this block start here. This one is labelled "Excluded", and
            // the interval in its description is text only.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SQLTRACE_BUFFER_FLUSH",
                                  Category = "Excluded",
                                  Description = "Caused when a task is waiting for a background task to flush trace buffers to disk every four seconds.",
                                  HelpLink = ""
                              });

            // SQLTRACE_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SQLTRACE_LOCK",
                                  Category = "Other",
                                  Description = "Caused during synchronization on trace buffers during a file trace.",
                                  HelpLink = ""
                              });

            // SQLTRACE_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SQLTRACE_SHUTDOWN",
                                  Category = "Other",
                                  Description = "Caused when trace shutdown waits for outstanding trace events to complete.",
                                  HelpLink = ""
                              });

            // Last SQLTRACE_ row in this block. More SQLTRACE_ rows are appended after the XE_
            // rows at the end.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SQLTRACE_WAIT_ENTRIES",
                                  Category = "Other",
                                  Description = "Caused when a SQL Trace event queue waits for packets to arrive on the queue.",
                                  HelpLink = ""
                              });

            // Category "Other" with a single-sentence description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "SRVPROC_SHUTDOWN",
                                  Category = "Other",
                                  Description = "Caused when the shutdown process waits for internal resources to be released to shutdown cleanly.",
                                  HelpLink = ""
                              });

            // Category "Other" with a two-sentence description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "TEMPOBJ",
                                  Category = "Other",
                                  Description = "Caused when temporary object drops are synchronized. This wait is rare, and only occurs if a task has requested exclusive access for temp table drops.",
                                  HelpLink = ""
                              });

            // HelpLink holds a local .htm page name; the description is on a continuation line.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "THREADPOOL",
                                  Category = "Other",
                                  Description =
                                      "Caused when a task is waiting for a worker to run on. This can indicate that the maximum worker setting is too low, or that batch executions are taking unusually long, thus reducing the number of workers available to satisfy other batches.",
                                  HelpLink = "WS Threadpool.htm"
                              });

            // Category "Other" with a short description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "TIMEPRIV_TIMEPERIOD",
                                  Category = "Other",
                                  Description = "Caused during internal synchronization of the Extended Events timer.",
                                  HelpLink = ""
                              });

            // One-line, name-only row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "TRACE_EVTNOTIF", Category = "Other", Description = "", HelpLink = "" });

            // Category "Other" with a single-sentence description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "TRACEWRITE",
                                  Category = "Other",
                                  Description = "Caused when the SQL Trace rowset trace provider waits for either a free buffer or a buffer with events to process.",
                                  HelpLink = ""
                              });

            // TRAN_MARKLATCH_ rows start here. Each uses the same "Non-Page Latch" literal as the
            // LATCH_ rows, so the two families share a group.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "TRAN_MARKLATCH_DT",
                                  Category = "Non-Page Latch",
                                  Description =
                                      "Caused when waiting for a destroy mode latch on a transaction mark latch. Transaction mark latches are used for synchronization of commits with marked transactions.",
                                  HelpLink = ""
                              });

            // TRAN_MARKLATCH_ row with the same template and mode word changed.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "TRAN_MARKLATCH_EX",
                                  Category = "Non-Page Latch",
                                  Description = "Caused when waiting for an exclusive mode latch on a marked transaction. Transaction mark latches are used for synchronization of commits with marked transactions.",
                                  HelpLink = ""
                              });

            // TRAN_MARKLATCH_ row for the keep mode.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "TRAN_MARKLATCH_KP",
                                  Category = "Non-Page Latch",
                                  Description = "Caused when waiting for a keep mode latch on a marked transaction. Transaction mark latches are used for synchronization of commits with marked transactions.",
                                  HelpLink = ""
                              });

            // TRAN_MARKLATCH_ row with the generic informational description but the same label.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "TRAN_MARKLATCH_NL",
                                  Category = "Non-Page Latch",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });

            // TRAN_MARKLATCH_ row with the description on a continuation line.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "TRAN_MARKLATCH_SH",
                                  Category = "Non-Page Latch",
                                  Description =
                                      "Caused when waiting for a shared mode latch on a marked transaction. Transaction mark latches are used for synchronization of commits with marked transactions.",
                                  HelpLink = ""
                              });

            // Last TRAN_MARKLATCH_ row under "Non-Page Latch".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "TRAN_MARKLATCH_UP",
                                  Category = "Non-Page Latch",
                                  Description = "Caused when waiting for an update mode latch on a marked transaction. Transaction mark latches are used for synchronization of commits with marked transactions.",
                                  HelpLink = ""
                              });

            // Category "Other" with a single-sentence description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "TRANSACTION_MUTEX",
                                  Category = "Other",
                                  Description = "Caused during synchronization of access to a transaction by multiple batches.",
                                  HelpLink = ""
                              });

            // Category "Other". It is not "Memory", despite its memory-pressure description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "UTIL_PAGE_ALLOC",
                                  Category = "Other",
                                  Description = "Caused when transaction log scans wait for memory to be available during memory pressure.",
                                  HelpLink = ""
                              });

            // Category "Other". The abbreviation in parentheses is part of the literal.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "VIA_ACCEPT",
                                  Category = "Other",
                                  Description = "Caused when a Virtual Interface Adapter (VIA) provider connection is completed during startup.",
                                  HelpLink = ""
                              });

            // One-line initializer that still sets a full description.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "VIEW_DEFINITION_MUTEX", Category = "Other", Description = "Caused during synchronization on access to cached view definitions.", HelpLink = "" });

            // One-line initializer with a description, under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "WAIT_FOR_RESULTS", Category = "Other", Description = "Caused when waiting for a query notification to be triggered.", HelpLink = "" });

            // Labelled "Excluded". The statement named in the description is text, not something
            // this code runs.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "WAITFOR",
                                  Category = "Excluded",
                                  Description = "Caused as a result of a WAITFOR Transact-SQL statement. The duration of the wait is determined by the parameters to the statement. This is a user-initiated wait.",
                                  HelpLink = ""
                              });

            // One-line initializer with the generic informational description.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "WAITFOR_TASKSHUTDOWN", Category = "Other", Description = "Used for informational purposes only.", HelpLink = "" });

            // Category "Other". The system view named in the description is plain text.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "WAITSTAT_MUTEX",
                                  Category = "Other",
                                  Description = "Caused during synchronization of access to the collection of statistics used to populate sys.dm_os_wait_stats.",
                                  HelpLink = ""
                              });

            // Three-letter name kept as written, with the generic informational description.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "WCC", Category = "Other", Description = "Used for informational purposes only.", HelpLink = "" });

            // Category "Other" with a single-sentence description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "WORKTBL_DROP",
                                  Category = "Other",
                                  Description = "Caused when pausing before retrying, after a failed worktable drop.",
                                  HelpLink = ""
                              });

            // Category "Other". It is not "I/O", since only the Category literal decides the
            // group.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "WRITE_COMPLETION",
                                  Category = "Other",
                                  Description = "Caused when a write operation is in progress.",
                                  HelpLink = ""
                              });

            // Third row labelled "Transaction Log", along with LOGBUFFER and LOGMGR.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "WRITELOG",
                                  Category = "Transaction Log",
                                  Description = "Caused when waiting for a log flush to complete. Common operations that cause log flushes are checkpoints and transaction commits.",
                                  HelpLink = ""
                              });

            // One-line initializer with a description, under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "XACT_OWN_TRANSACTION", Category = "Other", Description = "Caused when waiting to acquire ownership of a transaction.", HelpLink = "" });

            // Category "Other" with a single-sentence description.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "XACT_RECLAIM_SESSION",
                                  Category = "Other",
                                  Description = "Caused when waiting for the current owner of a session to release ownership of the session.",
                                  HelpLink = ""
                              });

            // Labelled "Lock" like the LCK_M_ rows, but its HelpLink is an empty literal rather
            // than their shared web address.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "XACTLOCKINFO",
                                  Category = "Lock",
                                  Description =
                                      "Caused during synchronization of access to the list of locks for a transaction. In addition to the transaction itself, the list of locks is accessed by operations such as deadlock detection and lock migration during page splits.",
                                  HelpLink = ""
                              });

            // Category "Other" with the description on a continuation line.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "XACTWORKSPACE_MUTEX",
                                  Category = "Other",
                                  Description =
                                      "Caused during synchronization of defections from a transaction, as well as the number of database locks between enlist members of a transaction.",
                                  HelpLink = ""
                              });

            // XE_ rows start here. Most are under "Other", and XE_DISPATCHER_WAIT and
            // XE_TIMER_EVENT are "Excluded".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "XE_BUFFERMGR_ALLPROCESSED_EVENT",
                                  Category = "Other",
                                  Description = "Caused when Extended Events session buffers are flushed to targets. This wait occurs on a background thread.",
                                  HelpLink = ""
                              });

            // XE_ row whose numbered conditions are written inline in one literal.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "XE_BUFFERMGR_FREEBUF_EVENT",
                                  Category = "Other",
                                  Description = "Caused when either of the following conditions is true: (1) An Extended Events session is configured for no event loss, and all buffers in the session are currently full. This can indicate that the buffers for an Extended Events session are too small, or should be partitioned. (2) Audits experience a delay. This can indicate a disk bottleneck on the drive where the audits are written.",
                                  HelpLink = ""
                              });

            // XE_ row under "Other", again with numbered items inline.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "XE_DISPATCHER_CONFIG_SESSION_LIST",
                                  Category = "Other",
                                  Description = "Caused when an Extended Events session that is using asynchronous targets is started or stopped. This wait indicates either of the following: (1) An Extended Events session is registering with a background thread pool. (2) The background thread pool is calculating the required number of threads based on current load.",
                                  HelpLink = ""
                              });

            // XE_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "XE_DISPATCHER_JOIN",
                                  Category = "Other",
                                  Description = "Caused when a background thread that is used for Extended Events sessions is terminating.",
                                  HelpLink = ""
                              });

            // XE_ row labelled "Excluded".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "XE_DISPATCHER_WAIT",
                                  Category = "Excluded",
                                  Description = "Caused when a background thread that is used for Extended Events sessions is waiting for event buffers to process.",
                                  HelpLink = ""
                              });

            // One-line XE_ row with the generic informational description.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "XE_MODULEMGR_SYNC", Category = "Other", Description = "Used for informational purposes only.", HelpLink = "" });

            // Another one-line XE_ row with the same generic text.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "XE_OLS_LOCK", Category = "Other", Description = "Used for informational purposes only.", HelpLink = "" });

            // XE_ row with the generic informational description in multi-line layout.
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "XE_PACKAGE_LOCK_BACKOFF",
                                  Category = "Other",
                                  Description = "Used for informational purposes only.",
                                  HelpLink = ""
                              });

            // One-line, name-only XE_SERVICES_ row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "XE_SERVICES_EVENTMANUAL", Category = "Other", Description = "", HelpLink = "" });

            // Second XE_SERVICES_ row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "XE_SERVICES_MUTEX", Category = "Other", Description = "", HelpLink = "" });

            // Third XE_SERVICES_ row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "XE_SERVICES_RWLOCK", Category = "Other", Description = "", HelpLink = "" });

            // First of several XE_SESSION_ names.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "XE_SESSION_CREATE_SYNC", Category = "Other", Description = "", HelpLink = "" });

            // XE_SESSION_ row, name-only.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "XE_SESSION_FLUSH", Category = "Other", Description = "", HelpLink = "" });

            // Last XE_SESSION_ row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "XE_SESSION_SYNC", Category = "Other", Description = "", HelpLink = "" });

            // Name-only XE_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "XE_STM_CREATE", Category = "Other", Description = "", HelpLink = "" });

            // Labelled "Excluded". The escaped \" sequences put literal double-quote characters
            // into the stored description, and unlike most rows the text does not start with
            // "Caused".
            _waitInfo.Add(new WaitTypeInfo
                              {
                                  WaitType = "XE_TIMER_EVENT",
                                  Category = "Excluded",
                                  Description = "Indicates a background task is waiting for \"expired\" timers for internal Xevent engine work",
                                  HelpLink = ""
                              });

            // One-line, name-only XE_TIMER_ row.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "XE_TIMER_MUTEX", Category = "Other", Description = "", HelpLink = "" });

            // Last XE_ row in insertion order. The SQLTRACE_ rows after it are still positioned by
            // the Sort below.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "XE_TIMER_TASK_DONE", Category = "Other", Description = "", HelpLink = "" });
            // These SQLTRACE_ rows are appended after the XE_ rows, not beside SQLTRACE_LOCK. This
            // is harmless only because Sort runs afterwards and decides the final order.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "SQLTRACE_FILE_BUFFER", Category = "Other", Description = "", HelpLink = "" });

            // Appended SQLTRACE_ row under "Other".
            _waitInfo.Add(new WaitTypeInfo { WaitType = "SQLTRACE_INCREMENTAL_FLUSH_SLEEP", Category = "Other", Description = "", HelpLink = "" });

            // Appended SQLTRACE_ row for file write completion.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "SQLTRACE_FILE_WRITE_IO_COMPLETION", Category = "Other", Description = "", HelpLink = "" });

            // Appended SQLTRACE_ row for file read completion.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "SQLTRACE_FILE_READ_IO_COMPLETION", Category = "Other", Description = "", HelpLink = "" });

            // Last row added. Any new row placed before the Sort call joins the sorted list, but
            // one added after it would stay out of order.
            _waitInfo.Add(new WaitTypeInfo { WaitType = "SQLTRACE_PENDING_BUFFER_WRITERS", Category = "Other", Description = "", HelpLink = "" });


            // Sorts the list in place with the default comparer for WaitTypeInfo, so the order of
            // the Add calls above does not fix the final order. List.Sort is an unstable
            // introspective sort: two entries the comparer reports as equal may end up in either
            // order. If WaitTypeInfo implements neither IComparable<WaitTypeInfo> nor IComparable,
            // this call throws InvalidOperationException, which here surfaces as a
            // TypeInitializationException. The cost is O(n log n) comparisons, paid once.
            _waitInfo.Sort();
        }
    }
}
