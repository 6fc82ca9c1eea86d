using System;
using System.IO.IsolatedStorage;

namespace Notepad
{
    /// <summary>
    /// Helper for isolated storage settings.
    /// </summary>
    /// <remarks>
    /// This class is content ignorant - it can encapsulate any serializable type.
    /// But, it is most commonly used here for simple types.
    /// </remarks>
    public class AppSettings
    {
        //Switching OpenToFoldersList off and on will be default.
        private const string DisplayNoteTitleSetting = "DisplayNoteTitleSetting";                       //Whether it occurs at the top of NoteEditor
        private const string DisplayFilePathSetting = "DisplayFilePathSetting";                         //Whether it occurs in NoteEditor TiltePanel
        private const string DisplayBackDirectorySetting = "DisplayBackDirectorySetting";               //Whether the back directory is showing in ListAllNotes (useful mainly for designing)    
        private const string DisplayFileExtensionSetting = "DisplayFileExtensionSetting";               //Whether file extensions show in ListAllNotes and RequestNoteTitle
        private const string OpenToFoldersListSetting = "OpenToFoldersListSetting";                     //Whether Front/Back goes through ListAllNotes or just Front button.
        private const string QuickSaveByDefaultSetting = "QuickSaveByDefaultSetting";                   //Whether "Save Note" button is shown on NoteEditor
        private const string BackKeyUpDirectorySetting = "BackKeyUpDirectorySetting";                   //Whether to go up a directory when pressing back key on ListAllNotes

        //Defaults
        private const bool DisplayNoteTitleSettingDefault = true;                           //Whether it occurs at the top of NoteEditor
        private const bool DisplayFilePathSettingDefault = false;                           //Whether it occurs in NoteEditor TiltePanel
        private const bool DisplayBackDirectorySettingDefault = true;                       //Whether the back directory is showing in ListAllNotes (useful mainly for designing)    
        private const bool DisplayFileExtensionSettingDefault = false;                      //Whether file extensions show in ListAllNotes and RequestNoteTitle
        private const bool OpenToFoldersListSettingDefault = false;                         //Whether Front/Back goes through ListAllNotes or just Front button.
        private const bool QuickSaveByDefaultSettingDefault = false;                        //Whether "Save Note" button is shown on NoteEditor
        private const bool BackKeyUpDirectorySettingDefault = false;                        //Whether to go up a directory when pressing back key on ListAllNotes

        IsolatedStorageSettings isolatedStore;

        /// <summary>
        /// Constructor that gets the application settings.
        /// </summary>
        public AppSettings()
        {
            try
            {
                isolatedStore = IsolatedStorageSettings.ApplicationSettings;
            }
            catch(Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Exception while using IsolatedStorageSettings: " + ex.ToString());
            }
        }


        /// <summary>
        /// Update a setting value for our application. If the setting does not
        /// exist, then add the setting.
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="value"></param>
        /// <returns>True if the value is added or changed, false otherwise</returns>
        public bool AddOrUpdateValue(string Key, object value)
        {
            bool valueChanged = false;

            // If the key exists
            if (isolatedStore.Contains(Key))
            {
                // If the value has changed
                if (!isolatedStore[Key].Equals(value))
                {
                    // Store the new value
                    isolatedStore[Key] = value;
                    valueChanged = true;
                }
            }
            // Otherwise create the key.
            else
            {
                isolatedStore.Add(Key, value);
                valueChanged = true;
            }

            return valueChanged;
        }


        /// <summary>
        /// Get the current value of the setting, or if it is not found, set the 
        /// setting to the default setting.
        /// </summary>
        /// <typeparam name="valueType"></typeparam>
        /// <param name="Key"></param>
        /// <param name="defaultValue"></param>
        /// <returns>The value for the key.</returns>
        public valueType GetValueOrDefault<valueType>(string Key, valueType defaultValue)
        {
            valueType value;

            // If the key exists, retrieve the value.
            if (isolatedStore.Contains(Key))
            {
                value = (valueType)isolatedStore[Key];
            }
            // Otherwise, use the default value.
            else
            {
                value = defaultValue;
            }

            return value;
        }


        /// <summary>
        /// Save the settings.
        /// </summary>
        public void Save()
        {
            isolatedStore.Save();
        }

        public bool DisplayNoteTitle
        {
            get
            {
                return GetValueOrDefault<bool>(AppSettings.DisplayNoteTitleSetting, AppSettings.DisplayNoteTitleSettingDefault);
            }
            set
            {
                AddOrUpdateValue(AppSettings.DisplayNoteTitleSetting, value);
                Save();
            }
        }

        public bool DisplayFilePath
        {
            get
            {
                return GetValueOrDefault<bool>(AppSettings.DisplayFilePathSetting, AppSettings.DisplayFilePathSettingDefault);
            }
            set
            {
                AddOrUpdateValue(AppSettings.DisplayFilePathSetting, value);
                Save();
            }
        }

        public bool DisplayBackDirectory
        {
            get
            {
                return GetValueOrDefault<bool>(AppSettings.DisplayBackDirectorySetting, AppSettings.DisplayBackDirectorySettingDefault);
            }
            set
            {
                AddOrUpdateValue(AppSettings.DisplayBackDirectorySetting, value);
                Save();
            }
        }

        public bool DisplayFileExtension
        {
            get
            {
                return GetValueOrDefault<bool>(AppSettings.DisplayFileExtensionSetting, AppSettings.DisplayFileExtensionSettingDefault);
            }
            set
            {
                AddOrUpdateValue(AppSettings.DisplayFileExtensionSetting, value);
                Save();
            }
        }

        public bool OpenToFoldersList
        {
            get
            {
                return GetValueOrDefault<bool>(AppSettings.OpenToFoldersListSetting, AppSettings.OpenToFoldersListSettingDefault);
            }
            set
            {
                AddOrUpdateValue(AppSettings.OpenToFoldersListSetting, value);
                Save();
            }
        }

        public bool QuickSaveByDefault
        {
            get
            {
                return GetValueOrDefault<bool>(AppSettings.QuickSaveByDefaultSetting, AppSettings.QuickSaveByDefaultSettingDefault);
            }
            set
            {
                AddOrUpdateValue(AppSettings.QuickSaveByDefaultSetting, value);
                Save();
            }
        }

        public bool BackKeyUpDirectory
        {
            get
            {
                return GetValueOrDefault<bool>(AppSettings.BackKeyUpDirectorySetting, AppSettings.BackKeyUpDirectorySettingDefault);
            }
            set
            {
                AddOrUpdateValue(AppSettings.BackKeyUpDirectorySetting, value);
                Save();
            }
        }
    }
}
