/*
 * Defines the batch runner's user-scoped settings, each read and written by name through the
 * ApplicationSettingsBase indexer and cast to its type. Because the class inherits
 * SavedSettingsBase, Save first assigns every value to itself, so settings still on their defaults
 * are written out too. Callers share the one Default instance.
 */
namespace EvviRex.scenProcBatchRunner {
    
    /// <summary>
    /// User settings of the batch runner (ports, job time in minutes, requeue, logs, e-mail
    /// reports). Defaults lie inside the ranges of the options dialog's spinners.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public sealed partial class scenProcBatchRunnerSettings : global::EvviRex.Utils.SavedSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the single instance so that access from several threads goes through
        /// one lock.
        /// </summary>
        private static scenProcBatchRunnerSettings defaultInstance = ((scenProcBatchRunnerSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new scenProcBatchRunnerSettings())));
        
        public static scenProcBatchRunnerSettings Default {
            // Returns the same instance on each call, so a value set through it is seen by every
            // other user of Default.
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// The publish port defaults to 8000, and the subscribe port below defaults to the next
        /// number, 8001, so the two do not collide by default.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("8000")]
        public int PublishPort {
            get {
                // The cast unboxes the stored value, and the key must match the setting name
                // exactly, as every accessor here does.
                return ((int)(this["PublishPort"]));
            }
            set {
                this["PublishPort"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("8001")]
        public int SubscribePort {
            get {
                return ((int)(this["SubscribePort"]));
            }
            // Assigning only changes the value in memory, and it is persisted when Save is called.
            set {
                this["SubscribePort"] = value;
            }
        }
        
        /// <summary>
        /// The longest job time, in minutes, defaults to 90.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("90")]
        public int MaxJobTime {
            get {
                return ((int)(this["MaxJobTime"]));
            }
            set {
                this["MaxJobTime"] = value;
            }
        }
        
        /// <summary>
        /// This also defaults to 90, the same number as MaxJobTime, but it is a separate setting.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("90")]
        public int NotificationInterval {
            get {
                return ((int)(this["NotificationInterval"]));
            }
            set {
                this["NotificationInterval"] = value;
            }
        }
        
        /// <summary>
        /// The requeue count defaults to 5, and automatic requeueing of failed jobs is off by
        /// default below.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int RequeueCount {
            get {
                return ((int)(this["RequeueCount"]));
            }
            set {
                this["RequeueCount"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AutoRequeueFailed {
            get {
                return ((bool)(this["AutoRequeueFailed"]));
            }
            set {
                this["AutoRequeueFailed"] = value;
            }
        }
        
        /// <summary>
        /// This switch and the two around it default to False, so logs are not saved and no e-mail
        /// reports are sent until the user turns them on.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AutoSaveLogs {
            get {
                return ((bool)(this["AutoSaveLogs"]));
            }
            set {
                this["AutoSaveLogs"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EmailNotifications {
            get {
                return ((bool)(this["EmailNotifications"]));
            }
            set {
                this["EmailNotifications"] = value;
            }
        }
        
        /// <summary>
        /// This string and the ones after it are empty by default, so their getters return an empty
        /// string rather than null.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastQueueFile {
            get {
                return ((string)(this["LastQueueFile"]));
            }
            set {
                this["LastQueueFile"] = value;
            }
        }
        
        /// <summary>
        /// LogFileFolder and LastQueueFile hold paths as plain text, and nothing here checks that
        /// they exist.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LogFileFolder {
            get {
                return ((string)(this["LogFileFolder"]));
            }
            set {
                this["LogFileFolder"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string EmailAddress {
            get {
                return ((string)(this["EmailAddress"]));
            }
            set {
                this["EmailAddress"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SMTPServer {
            get {
                return ((string)(this["SMTPServer"]));
            }
            set {
                this["SMTPServer"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SMTPUser {
            get {
                return ((string)(this["SMTPUser"]));
            }
            set {
                this["SMTPUser"] = value;
            }
        }
        
        /// <summary>
        /// The SMTP server, user and password are held only as text, and nothing here checks them.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SMTPPassword {
            get {
                return ((string)(this["SMTPPassword"]));
            }
            set {
                this["SMTPPassword"] = value;
            }
        }
    }
}
