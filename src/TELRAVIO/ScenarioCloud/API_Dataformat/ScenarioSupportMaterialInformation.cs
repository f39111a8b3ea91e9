/*
 * Holds a scenario's support material as plain properties, each backed by its own private field,
 * together with small data types for simulators, icons, scenario files, temperature and training
 * disciplines. The only logic is the public FindFileURLs, which collects download items in two
 * passes. A reflection pass over the public properties dispatches on exact property type, and a
 * second pass handles URL strings, simulators and the patient overview. Asset references go
 * through the private overloads, which build a URL under an APIConfig base URL and append a
 * DownloadItem to the caller's list. Failures are logged and the walk goes on.
 */
using System;
using System.Collections.Generic;
using App.Persistence;
using Localization;

namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    /// <summary>
    /// These attributes only store the integers given. The same pair marks SupportedSimulator,
    /// SupportMaterialNamedIcon, SupportMaterialScenarioFile and Temperature, but not
    /// TrainingDisciplines.
    /// </summary>
    [Mode(1)]
    [Level(0)]
    public class ScenarioSupportMaterialInformation
    {

        /// <summary>
        /// One of three List&lt;SupportMaterialNamedIcon&gt; properties, alongside
        /// simulationDevices and simulationModes. The reflection pass in FindFileURLs queues each
        /// entry's iconURL unchanged and skips entries whose iconURL is null or empty.
        /// </summary>
        private List<SupportMaterialNamedIcon> additionalSimulationEquipmentField;

        /// <summary>
        /// LocaleBlock properties such as this one are matched by type in FindFileURLs. Each
        /// attachment or file asset reference inside them is resolved into a download item when a
        /// config is given.
        /// </summary>
        private LocaleBlock assessmentInstrumentsField;

        private LocaleBlock caseConsiderationsField;

        /// <summary>
        /// Shares its type with scenarioProgressionAttachments. FindFileURLs resolves each
        /// attachment's file asset reference inside a separate try per attachment.
        /// </summary>
        private List<ReferencedAttachment> caseConsiderationsAttachmentsField;

        /// <summary>
        /// ReferencedImage matches none of the types FindFileURLs looks for, so neither this image
        /// nor scenarioImage yields a download item.
        /// </summary>
        private ReferencedImage caseConsiderationsImageField;

        private LocaleString caseConsiderationsImageDescriptionField;

        private LocaleString caseConsiderationsImageTitleField;

        /// <summary>
        /// Of the two Logo properties, only this one's logo string is queued by FindFileURLs, as a
        /// complete URL. publisher is not read there.
        /// </summary>
        private Logo coDevOneField;

        private Reference coDeveloperOneField;

        private LocaleBlock creditsField;

        private Range debriefingTimeField;

        private EducationLevelFilter educationLevelFilterField;

        private LocaleBlock educationalInformationField;

        private LocaleBlock equipmentListField;

        private LocaleBlock expectedInterventionsField;

        /// <summary>
        /// Stays false unless set, as bool fields default to false.
        /// </summary>
        private bool freeScenarioField;

        private LocaleBlock furtherReadingField;

        /// <summary>
        /// The only List&lt;FileWithChecksum&gt; property. FindFileURLs resolves each entry's
        /// checksumFile asset reference, and only when a config is given.
        /// </summary>
        private List<FileWithChecksum> guidedReflectionAttachmentsField;

        private LocaleBlock guidedReflectionQuestionsField;

        private LocaleBlock learnerBriefField;

        private LocaleBlock learningObjectivesField;

        private List<string> legalNoticeField;

        private LocaleString levelField;

        private LocaleString locationField;

        private LocaleString nameField;

        private LocaleBlock operatorInformationField;

        private LocaleBlock participantsField;

        /// <summary>
        /// Read by hand in the second pass of FindFileURLs. It takes the picture URL, or its asset
        /// reference as a fallback, and then the attachments of medicalHistory, diagnostics,
        /// clinicalFindings and providersOrders.
        /// </summary>
        private PatientOverview patientOverviewField;

        private string patientTypeField;

        private LocaleBlock preparationAndSetupField;

        /// <summary>
        /// Kept as text. Nothing in this class parses it into a date.
        /// </summary>
        private string publicationDateField;

        private Logo publisherField;

        private LocaleBlock releaseNotesField;

        private LocaleBlock roleInformationField;

        /// <summary>
        /// No branch in FindFileURLs matches List&lt;SupportMaterialScenarioFile&gt;, so these
        /// files are not queued there.
        /// </summary>
        private List<SupportMaterialScenarioFile> scenarioFilesField;

        private ReferencedImage scenarioImageField;

        /// <summary>
        /// Queued by FindFileURLs as a complete URL, unchanged, when it is not null or empty.
        /// </summary>
        private string scenarioImageUrlField;

        private List<ReferencedAttachment> scenarioProgressionAttachmentsField;

        /// <summary>
        /// A plain string rather than a ReferencedImage, so FindFileURLs queues it directly as a
        /// URL, just like scenarioImageUrl.
        /// </summary>
        private string scenarioProgressionImageField;

        private LocaleString scenarioProgressionImageDescriptionField;

        private LocaleString scenarioProgressionImageTitleField;

        private List<SupportMaterialNamedIcon> simulationDevicesField;

        /// <summary>
        /// simulationMode holds References while simulationModes holds named icons. Only
        /// simulationModes is collected by FindFileURLs.
        /// </summary>
        private List<Reference> simulationModeField;

        private List<SupportMaterialNamedIcon> simulationModesField;

        private Range simulationTimeField;

        /// <summary>
        /// A single icon, not a list, so the exact type match for icon lists in FindFileURLs does
        /// not include its iconURL.
        /// </summary>
        private SupportMaterialNamedIcon simulationTypeField;

        private LocaleString subtitleField;

        private LocaleBlock summaryField;

        /// <summary>
        /// The second pass of FindFileURLs queues each simulator's image string. link and name are
        /// not read there.
        /// </summary>
        private List<SupportedSimulator> supportedSimulatorsField;

        private LocaleString targetGroupsField;

        private string versionNumberField;

        private TrainingDisciplines trainingDisciplinesField;

        /// <summary>
        /// Every property below is a plain get/set over its field, with no null handling and no
        /// copy. Callers share the same list or object instance that is stored.
        /// </summary>
        public List<SupportMaterialNamedIcon> additionalSimulationEquipment
        {
            get
            {
                return this.additionalSimulationEquipmentField;
            }
            set
            {
                this.additionalSimulationEquipmentField = value;
            }
        }

        public LocaleBlock assessmentInstruments
        {
            get
            {
                return this.assessmentInstrumentsField;
            }
            set
            {
                this.assessmentInstrumentsField = value;
            }
        }

        public LocaleBlock caseConsiderations
        {
            get
            {
                return this.caseConsiderationsField;
            }
            set
            {
                this.caseConsiderationsField = value;
            }
        }

        public List<ReferencedAttachment> caseConsiderationsAttachments
        {
            get
            {
                return this.caseConsiderationsAttachmentsField;
            }
            set
            {
                this.caseConsiderationsAttachmentsField = value;
            }
        }

        public ReferencedImage caseConsiderationsImage
        {
            get
            {
                return this.caseConsiderationsImageField;
            }
            set
            {
                this.caseConsiderationsImageField = value;
            }
        }

        public LocaleString caseConsiderationsImageDescription
        {
            get
            {
                return this.caseConsiderationsImageDescriptionField;
            }
            set
            {
                this.caseConsiderationsImageDescriptionField = value;
            }
        }

        public LocaleString caseConsiderationsImageTitle
        {
            get
            {
                return this.caseConsiderationsImageTitleField;
            }
            set
            {
                this.caseConsiderationsImageTitleField = value;
            }
        }

        public Logo coDevOne
        {
            get
            {
                return this.coDevOneField;
            }
            set
            {
                this.coDevOneField = value;
            }
        }

        public Reference coDeveloperOne
        {
            get
            {
                return this.coDeveloperOneField;
            }
            set
            {
                this.coDeveloperOneField = value;
            }
        }

        public LocaleBlock credits
        {
            get
            {
                return this.creditsField;
            }
            set
            {
                this.creditsField = value;
            }
        }

        public Range debriefingTime
        {
            get
            {
                return this.debriefingTimeField;
            }
            set
            {
                this.debriefingTimeField = value;
            }
        }

        public EducationLevelFilter educationLevelFilter
        {
            get
            {
                return this.educationLevelFilterField;
            }
            set
            {
                this.educationLevelFilterField = value;
            }
        }

        public LocaleBlock educationalInformation
        {
            get
            {
                return this.educationalInformationField;
            }
            set
            {
                this.educationalInformationField = value;
            }
        }

        public LocaleBlock equipmentList
        {
            get
            {
                return this.equipmentListField;
            }
            set
            {
                this.equipmentListField = value;
            }
        }

        public LocaleBlock expectedInterventions
        {
            get
            {
                return this.expectedInterventionsField;
            }
            set
            {
                this.expectedInterventionsField = value;
            }
        }

        public bool freeScenario
        {
            get
            {
                return this.freeScenarioField;
            }
            set
            {
                this.freeScenarioField = value;
            }
        }

        public LocaleBlock furtherReading
        {
            get
            {
                return this.furtherReadingField;
            }
            set
            {
                this.furtherReadingField = value;
            }
        }

        public List<FileWithChecksum> guidedReflectionAttachments
        {
            get
            {
                return this.guidedReflectionAttachmentsField;
            }
            set
            {
                this.guidedReflectionAttachmentsField = value;
            }
        }

        public LocaleBlock guidedReflectionQuestions
        {
            get
            {
                return this.guidedReflectionQuestionsField;
            }
            set
            {
                this.guidedReflectionQuestionsField = value;
            }
        }

        public LocaleBlock learnerBrief
        {
            get
            {
                return this.learnerBriefField;
            }
            set
            {
                this.learnerBriefField = value;
            }
        }

        public LocaleBlock learningObjectives
        {
            get
            {
                return this.learningObjectivesField;
            }
            set
            {
                this.learningObjectivesField = value;
            }
        }

        public List<string> legalNotice
        {
            get
            {
                return this.legalNoticeField;
            }
            set
            {
                this.legalNoticeField = value;
            }
        }

        public LocaleString level
        {
            get
            {
                return this.levelField;
            }
            set
            {
                this.levelField = value;
            }
        }

        public LocaleString location
        {
            get
            {
                return this.locationField;
            }
            set
            {
                this.locationField = value;
            }
        }

        public LocaleString name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public LocaleBlock operatorInformation
        {
            get
            {
                return this.operatorInformationField;
            }
            set
            {
                this.operatorInformationField = value;
            }
        }

        public LocaleBlock participants
        {
            get
            {
                return this.participantsField;
            }
            set
            {
                this.participantsField = value;
            }
        }

        public PatientOverview patientOverview
        {
            get
            {
                return this.patientOverviewField;
            }
            set
            {
                this.patientOverviewField = value;
            }
        }

        public string patientType
        {
            get
            {
                return this.patientTypeField;
            }
            set
            {
                this.patientTypeField = value;
            }
        }

        public LocaleBlock preparationAndSetup
        {
            get
            {
                return this.preparationAndSetupField;
            }
            set
            {
                this.preparationAndSetupField = value;
            }
        }

        public string publicationDate
        {
            get
            {
                return this.publicationDateField;
            }
            set
            {
                this.publicationDateField = value;
            }
        }

        public Logo publisher
        {
            get
            {
                return this.publisherField;
            }
            set
            {
                this.publisherField = value;
            }
        }

        public LocaleBlock releaseNotes
        {
            get
            {
                return this.releaseNotesField;
            }
            set
            {
                this.releaseNotesField = value;
            }
        }

        public LocaleBlock roleInformation
        {
            get
            {
                return this.roleInformationField;
            }
            set
            {
                this.roleInformationField = value;
            }
        }

        public List<SupportMaterialScenarioFile> scenarioFiles
        {
            get
            {
                return this.scenarioFilesField;
            }
            set
            {
                this.scenarioFilesField = value;
            }
        }

        public ReferencedImage scenarioImage
        {
            get
            {
                return this.scenarioImageField;
            }
            set
            {
                this.scenarioImageField = value;
            }
        }

        public string scenarioImageUrl
        {
            get
            {
                return this.scenarioImageUrlField;
            }
            set
            {
                this.scenarioImageUrlField = value;
            }
        }

        public List<ReferencedAttachment> scenarioProgressionAttachments
        {
            get
            {
                return this.scenarioProgressionAttachmentsField;
            }
            set
            {
                this.scenarioProgressionAttachmentsField = value;
            }
        }

        public string scenarioProgressionImage
        {
            get
            {
                return this.scenarioProgressionImageField;
            }
            set
            {
                this.scenarioProgressionImageField = value;
            }
        }

        public LocaleString scenarioProgressionImageDescription
        {
            get
            {
                return this.scenarioProgressionImageDescriptionField;
            }
            set
            {
                this.scenarioProgressionImageDescriptionField = value;
            }
        }

        public LocaleString scenarioProgressionImageTitle
        {
            get
            {
                return this.scenarioProgressionImageTitleField;
            }
            set
            {
                this.scenarioProgressionImageTitleField = value;
            }
        }

        public List<SupportMaterialNamedIcon> simulationDevices
        {
            get
            {
                return this.simulationDevicesField;
            }
            set
            {
                this.simulationDevicesField = value;
            }
        }

        public List<Reference> simulationMode
        {
            get
            {
                return this.simulationModeField;
            }
            set
            {
                this.simulationModeField = value;
            }
        }

        public List<SupportMaterialNamedIcon> simulationModes
        {
            get
            {
                return this.simulationModesField;
            }
            set
            {
                this.simulationModesField = value;
            }
        }

        public Range simulationTime
        {
            get
            {
                return this.simulationTimeField;
            }
            set
            {
                this.simulationTimeField = value;
            }
        }

        public SupportMaterialNamedIcon simulationType
        {
            get
            {
                return this.simulationTypeField;
            }
            set
            {
                this.simulationTypeField = value;
            }
        }

        public LocaleString subtitle
        {
            get
            {
                return this.subtitleField;
            }
            set
            {
                this.subtitleField = value;
            }
        }

        public LocaleBlock summary
        {
            get
            {
                return this.summaryField;
            }
            set
            {
                this.summaryField = value;
            }
        }

        public List<SupportedSimulator> supportedSimulators
        {
            get
            {
                return this.supportedSimulatorsField;
            }
            set
            {
                this.supportedSimulatorsField = value;
            }
        }

        public LocaleString targetGroups
        {
            get
            {
                return this.targetGroupsField;
            }
            set
            {
                this.targetGroupsField = value;
            }
        }

        public string versionNumber
        {
            get
            {
                return this.versionNumberField;
            }
            set
            {
                this.versionNumberField = value;
            }
        }

        public TrainingDisciplines trainingDisciplines
        {
            get
            {
                return this.trainingDisciplinesField;
            }
            set
            {
                this.trainingDisciplinesField = value;
            }
        }

        /// <summary>
        /// Turns one asset reference into a download item. The reference is split at the first
        /// match of StringTable.GetText35(): everything up to and including the first character of
        /// that match is the checksum part, and the rest is the file name. The URL is built under
        /// config.fileBaseUrl, or under config.imageBaseUrl when the checksum part equals
        /// StringTable.GetText206().
        /// </summary>
        private void FindFileURLs(APIConfig config, ref List<DownloadItem> list, string reference)
        {
            // Without a config there is no base URL, so the reference is dropped. Several callers
            // make the same check before calling.
            if (config == null)
            {
                return;
            }

            string fileBaseUrl = config.fileBaseUrl;

            // A reference without the GetText35() match is skipped silently, with no log entry.
            int position = reference.IndexOf(StringTable.GetText35());

            if (position < 0)
            {
                return;
            }

            // position+1 keeps the first character of the match in the checksum part. For example,
            // a match at index 32 gives a 33-character prefix, and the file name starts at index
            // 33.
            string checksumpart = reference.Substring(0, position+1);
            // The extension is read after every GetText35() match is replaced by the GetText36()
            // text, and only its length is used below. Path.GetExtension includes the leading dot
            // and returns an empty string when there is no extension. In that case the Substring
            // on the converted line throws, and the calling method's catch logs it.
            string extension = System.IO.Path.GetExtension(reference.Replace(StringTable.GetText35(), StringTable.GetText36()));
            if (checksumpart.Equals(StringTable.GetText206()))
            {
                fileBaseUrl = config.imageBaseUrl;
                checksumpart = StringTable.GetText206();
            }

            // The file name is everything after the checksum part, so it is shorter by exactly
            // checksumpart.Length.
            string filename = reference.Substring(checksumpart.Length);
            // Replaces the one character where the extension starts with the GetText36() text and
            // keeps the rest. With a 20-character file name and a 4-character extension,
            // characters 0-15 are kept, the text is inserted, and characters 17-19 follow.
            string converted = filename.Substring(0, filename.Length - extension.Length) + StringTable.GetText36() + filename.Substring(filename.Length + 1 - extension.Length);

            // Path.Combine adds the platform directory separator only when the base URL does not
            // already end in a separator.
            DownloadItem item = new DownloadItem(System.IO.Path.Combine(fileBaseUrl, converted), 0, null);
            // Every GetText194() match in LocalFile, as set on construction, gets the checksum
            // part inserted after it. When the match occurs, two references with the same file
            // name but different checksum parts end up at different local paths.
            item.LocalFile = item.LocalFile.Replace(StringTable.GetText194(), StringTable.GetText194() + checksumpart);

            // Nothing checks for duplicates, so a reference reached twice yields two entries.
            list.Add(item);
        }

        /// <summary>
        /// Walks each block's map values, each a list of LocalBlockItemList. For every item list it
        /// first resolves each item's attachment asset reference, then the list's own file asset
        /// reference, in that order. A null blocks list, null map, null map values and null items
        /// lists are skipped.
        /// </summary>
        private void FindFileURLs(APIConfig config, ref List<DownloadItem> list, List<LocaleBlock> blocks)
        {
            if (blocks != null)
            {
                foreach (LocaleBlock block in blocks)
                {
                    if (block.map != null && block.map.Values != null)
                    {
                        foreach (List<LocalBlockItemList> blockItemLists in block.map.Values)
                        {
                            foreach (LocalBlockItemList blockItemList in blockItemLists)
                            {
                                if (blockItemList.items != null)
                                {
                                    foreach (LocalBlockItemList.LocalBlockItem item in blockItemList.items)
                                    {
                                        // Only attachments with a non-empty asset reference are
                                        // resolved. A null config skips them here, before any
                                        // call.
                                        if (config != null && item.attachment != null && item.attachment.asset != null && !String.IsNullOrEmpty(item.attachment.asset._ref))
                                        {
                                            FindFileURLs(config, ref list, item.attachment.asset._ref);
                                        }
                                    }
                                }
                                // The list's own file is resolved without a config check here. The
                                // reference overload then returns at once when config is null.
                                if (blockItemList.file != null && blockItemList.file.asset != null && !String.IsNullOrEmpty(blockItemList.file.asset._ref))
                                {
                                    FindFileURLs(config, ref list, blockItemList.file.asset._ref);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends to list every download item this support material points to. The first pass
        /// matches each public instance property by exact type, and the second pass checks URL
        /// strings, simulators and the patient overview by hand. A null config still lets full URLs
        /// through, such as icon URLs, image URLs, simulator images and the patient picture URL,
        /// but drops every asset reference. Entries are only appended, never removed or
        /// deduplicated.
        /// </summary>
        public void FindFileURLs(APIConfig config, ref List<DownloadItem> list)
        {
            // GetProperties does not guarantee declaration order, so entries from this pass may
            // not follow the order of properties in the class. Type checks use exact equality, so
            // a property typed as a subclass or an interface would not match any branch.
            foreach (System.Reflection.PropertyInfo pInfo in typeof(ScenarioSupportMaterialInformation).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
            {
                // One try per property: an exception while handling a property is logged with
                // GetText208(), and the loop moves on to the next property.
                try
                {
                    // Icon lists hold complete URLs, so they are queued directly without a config
                    // or any reference conversion.
                    if (pInfo.PropertyType.Equals(typeof(List<SupportMaterialNamedIcon>)))
                    {
                        List<SupportMaterialNamedIcon> items = pInfo.GetValue(this) as List<SupportMaterialNamedIcon>;
                        if(items != null)
                        {
                            foreach (SupportMaterialNamedIcon item in items)
                            {
                                if (!String.IsNullOrEmpty(item.iconURL))
                                {
                                    list.Add(new DownloadItem(item.iconURL, 0, null));
                                }
                            }
                        }
                        // Each branch ends in continue because a property matches at most one
                        // type.
                        continue;
                    }

                    if (pInfo.PropertyType.Equals(typeof(LocaleBlock)))
                    {
                        // The single block is wrapped in a one-element list so the list overload
                        // can be reused.
                        LocaleBlock block = pInfo.GetValue(this) as LocaleBlock;
                        if(block != null)
                        {
                            FindFileURLs(config, ref list, new List<LocaleBlock> { block });
                        }
                        continue;
                    }
                    if (pInfo.PropertyType.Equals(typeof(List<LocaleBlock>)))
                    {
                        List<LocaleBlock> blocks = pInfo.GetValue(this) as List<LocaleBlock>;
                        // No null check is needed here, because the list overload returns at once
                        // on a null list.
                        FindFileURLs(config, ref list, blocks);
                        continue;
                    }

                    if (pInfo.PropertyType.Equals(typeof(List<FileWithChecksum>)))
                    {
                        List<FileWithChecksum> files = pInfo.GetValue(this) as List<FileWithChecksum>;
                        if(files != null)
                        {
                            foreach (FileWithChecksum fileInfo in files)
                            {
                                // Only checksumFile's asset reference is read from each entry.
                                if (config != null && fileInfo.checksumFile != null && fileInfo.checksumFile.asset != null && !String.IsNullOrEmpty(fileInfo.checksumFile.asset._ref))
                                {
                                    FindFileURLs(config, ref list, fileInfo.checksumFile.asset._ref);
                                }
                            }
                        }

                        continue;
                    }

                    if (pInfo.PropertyType.Equals(typeof(List<ReferencedAttachment>)))
                    {
                        List<ReferencedAttachment> attachments = pInfo.GetValue(this) as List<ReferencedAttachment>;
                        if(attachments != null)
                        {
                            foreach (ReferencedAttachment attachment in attachments)
                            {
                                // An inner try per attachment, so one failing attachment is logged
                                // with GetText207() and the rest of that list is still processed.
                                try
                                {
                                    if (config != null && attachment.file != null && attachment.file.asset != null && !String.IsNullOrEmpty(attachment.file.asset._ref))
                                    {
                                        FindFileURLs(config, ref list, attachment.file.asset._ref);
                                    }
                                }
                                catch (Exception e)
                                {
                                    Log.Error(e, StringTable.GetText207());
                                }
                            }
                        }
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, StringTable.GetText208());
                }
            }

            // The second pass covers values the type checks above do not reach. It all shares one
            // try, so an exception ends this pass early, keeps entries already added and is logged
            // with GetText209().
            try
            {
                if (!String.IsNullOrEmpty(scenarioImageUrl))
                {
                    list.Add(new DownloadItem(scenarioImageUrl, 0, null));
                }

                if (!String.IsNullOrEmpty(scenarioProgressionImage))
                {
                    list.Add(new DownloadItem(scenarioProgressionImage, 0, null));
                }


                // The logo is queued as a complete URL, without conversion.
                if (coDevOne != null && !String.IsNullOrEmpty(coDevOne.logo) && !String.IsNullOrEmpty(coDevOne.logo))
                {
                    list.Add(new DownloadItem(coDevOne.logo, 0, null));
                }

                // Simulators with a null or empty image string are skipped.
                if (supportedSimulators != null)
                {
                    foreach (SupportedSimulator sim in this.supportedSimulators)
                    {
                        if (!String.IsNullOrEmpty(sim.image))
                        {
                            list.Add(new DownloadItem(sim.image, 0, null));
                        }
                    }
                }

                if (patientOverview != null)
                {
                    // A direct picture URL wins. The asset reference is resolved only when the URL
                    // is null or empty, and only with a config.
                    if (patientOverview.patientPicture != null)
                    {
                        if (!String.IsNullOrEmpty(patientOverview.patientPicture.url))
                        {
                            list.Add(new DownloadItem(patientOverview.patientPicture.url, 0, null));
                        }
                        else if (config != null && patientOverview.patientPicture.asset != null && patientOverview.patientPicture.asset._ref != null)
                        {
                            FindFileURLs(config, ref list, patientOverview.patientPicture.asset._ref);
                        }
                    }

                    // The four patient sections are handled alike. With a config and a non-null
                    // attachments list, each attachment's asset reference goes through the
                    // reference overload. This section tests the reference only for null, while
                    // the other three also skip empty ones.
                    if (config != null && patientOverview.medicalHistory != null && patientOverview.medicalHistory.attachments != null)
                    {
                        foreach (ReferencedAttachmentFile attachmentFile in patientOverview.medicalHistory.attachments)
                        {
                            if (attachmentFile.asset != null && attachmentFile.asset._ref != null)
                            {
                                FindFileURLs(config, ref list, attachmentFile.asset._ref);
                            }
                        }
                    }

                    if (config != null && patientOverview.diagnostics != null && patientOverview.diagnostics.attachments != null)
                    {
                        foreach (ReferencedAttachmentFile attachmentFile in patientOverview.diagnostics.attachments)
                        {
                            if (attachmentFile.asset != null && !String.IsNullOrEmpty(attachmentFile.asset._ref))
                            {
                                FindFileURLs(config, ref list, attachmentFile.asset._ref);
                            }
                        }
                    }

                    if (config != null && patientOverview.clinicalFindings != null && patientOverview.clinicalFindings.attachments != null)
                    {
                        foreach (ReferencedAttachmentFile attachmentFile in patientOverview.clinicalFindings.attachments)
                        {
                            if (attachmentFile.asset != null && !String.IsNullOrEmpty(attachmentFile.asset._ref))
                            {
                                FindFileURLs(config, ref list, attachmentFile.asset._ref);
                            }
                        }
                    }

                    if (config != null && patientOverview.providersOrders != null && patientOverview.providersOrders.attachments != null)
                    {
                        foreach (ReferencedAttachmentFile attachmentFile in patientOverview.providersOrders.attachments)
                        {
                            if (attachmentFile.asset != null && !String.IsNullOrEmpty(attachmentFile.asset._ref))
                            {
                                FindFileURLs(config, ref list, attachmentFile.asset._ref);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, StringTable.GetText209());
            }
        }
    }

    /// <summary>
    /// A simulator entry. FindFileURLs reads only image, as a complete URL, while link and name are
    /// only stored.
    /// </summary>
    [Mode(1)]
    [Level(0)]
    public class SupportedSimulator
    {

        private string imageField;

        private string linkField;

        private LocaleString nameField;

        public string image
        {
            get
            {
                return this.imageField;
            }
            set
            {
                this.imageField = value;
            }
        }

        public string link
        {
            get
            {
                return this.linkField;
            }
            set
            {
                this.linkField = value;
            }
        }

        public LocaleString name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }
    }

    /// <summary>
    /// An entry in the icon-list properties. FindFileURLs queues iconURL as given and does not read
    /// link or name.
    /// </summary>
    [Mode(1)]
    [Level(0)]
    public class SupportMaterialNamedIcon
    {

        private string iconURLField;

        private string linkField;

        private LocaleString nameField;

        public string iconURL
        {
            get
            {
                return this.iconURLField;
            }
            set
            {
                this.iconURLField = value;
            }
        }

        public string link
        {
            get
            {
                return this.linkField;
            }
            set
            {
                this.linkField = value;
            }
        }

        public LocaleString name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }
    }

    /// <summary>
    /// A file entry carrying checksum text, size and title next to its ReferencedAttachmentFile.
    /// filesize is a long, so sizes past 2 GiB fit.
    /// </summary>
    [Mode(1)]
    [Level(0)]
    public class SupportMaterialScenarioFile
    {

        private string checksumField;

        private long filesizeField;

        private string titleField;

        private ReferencedAttachmentFile fileField;

        public string checksum
        {
            get
            {
                return this.checksumField;
            }
            set
            {
                this.checksumField = value;
            }
        }

        public long filesize
        {
            get
            {
                return this.filesizeField;
            }
            set
            {
                this.filesizeField = value;
            }
        }

        public string title
        {
            get
            {
                return this.titleField;
            }
            set
            {
                this.titleField = value;
            }
        }

        public ReferencedAttachmentFile file
        {
            get
            {
                return this.fileField;
            }
            set
            {
                this.fileField = value;
            }
        }
    }

    /// <summary>
    /// A number paired with a unit string. Nothing here checks or converts the unit, so temperature
    /// only has meaning together with unit.
    /// </summary>
    [Mode(1)]
    [Level(0)]
    public class Temperature
    {

        private double temperatureField;

        private string unitField;

        public double temperature
        {
            get
            {
                return this.temperatureField;
            }
            set
            {
                this.temperatureField = value;
            }
        }

        public string unit
        {
            get
            {
                return this.unitField;
            }
            set
            {
                this.unitField = value;
            }
        }
    }

    /// <summary>
    /// Six independent flags, so any combination, including none or all, can be set. Each one
    /// defaults to false.
    /// </summary>
    public class TrainingDisciplines
    {

        private bool communityHealthAndPublicSafetyField;

        private bool emsPrehospitalField;

        private bool interdisciplinaryField;

        private bool medicalField;

        private bool militaryField;

        private bool nursingField;

        public bool communityHealthAndPublicSafety
        {
            get
            {
                return this.communityHealthAndPublicSafetyField;
            }
            set
            {
                this.communityHealthAndPublicSafetyField = value;
            }
        }

        public bool emsPrehospital
        {
            get
            {
                return this.emsPrehospitalField;
            }
            set
            {
                this.emsPrehospitalField = value;
            }
        }

        public bool interdisciplinary
        {
            get
            {
                return this.interdisciplinaryField;
            }
            set
            {
                this.interdisciplinaryField = value;
            }
        }

        public bool medical
        {
            get
            {
                return this.medicalField;
            }
            set
            {
                this.medicalField = value;
            }
        }

        public bool military
        {
            get
            {
                return this.militaryField;
            }
            set
            {
                this.militaryField = value;
            }
        }

        public bool nursing
        {
            get
            {
                return this.nursingField;
            }
            set
            {
                this.nursingField = value;
            }
        }
    }
}
