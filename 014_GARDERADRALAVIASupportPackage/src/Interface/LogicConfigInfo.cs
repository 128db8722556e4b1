/*
 * Plain configuration holders with no logic of their own. LogicConfigInfo describes a record file:
 * its read and write codes, its geometry, and where the Name, Count, Control and Crc fields sit,
 * using LogicFileStruct and CleanOpCommand. RoleStruct groups permission templates,
 * user-permission layout and command registers. Constructors create the list and array members
 * empty, so callers can append without null checks.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    /// <summary>
    /// Nothing is validated here. ReadCode, WriteCode, the four LogicFileStruct fields and
    /// CleanOpCommand stay null until a caller assigns them.
    /// </summary>
    public class LogicConfigInfo
    {
        public CommCode ReadCode { get; set; }
        public CommCode WriteCode { get; set; }

        public int MaxRecordCount { get; set; }
        public int StartFileAddr { get; set; }
        public int FileLength { get; set; }
        public string FileHeader { get; set; }
        public int FileEndianness { get; set; }

        public LogicFileStruct Name { get; set; }
        public LogicFileStruct Count { get; set; }
        public LogicFileStruct Control { get; set; }
        public LogicFileStruct Crc { get; set; }
        public Int32 ControlCodeIndex { get; set; }
        public List<Int32> ValidControlCodes { get; set; }
        public Int32 MaxContolCount { get; set; }
        public CleanOpCommand CleanOpCommand { get; set; }

        public LogicConfigInfo()
        {
            // ValidControlCodes is the only member pre-created, so adding codes works right after
            // construction.
            ValidControlCodes = new List<int>();
        }
    }
    /// <summary>
    /// A field inside a record, given as a start index, a length and a ParseType string. It has no
    /// parameterless constructor, so every instance must be built with all three values.
    /// </summary>
    public class LogicFileStruct
    {
        public int StartIndex { get; set; }
        public int Length { get; set; }
        public string ParseType { get; set; }

        public LogicFileStruct(int start, int len, string type)
        {
            StartIndex = start;
            Length = len;
            ParseType = type;
        }

    }
    /// <summary>
    /// The constructor is the only one, so FileAddr, SingleStartIndex, AllIndex and OpCommand are
    /// all supplied together.
    /// </summary>
    public class CleanOpCommand
    {
        public Int32 FileAddr { get; set; }
        public Int32 SingleStartIndex { get; set; }
        public Int32 AllIndex { get; set; }
        public String OpCommand { get; set; }
        public CleanOpCommand(Int32 addr, Int32 startIndex, Int32 allIndex, String command)
        {
            FileAddr = addr;
            SingleStartIndex = startIndex;
            AllIndex = allIndex;
            OpCommand = command;
        }
    }
    public class RoleStruct
    {
        public List<PermissionTemplate> PermissionDictionary { get; set; }

        public PermissionUsersData UsersData { get; set; }

        public List<CommandTemplate> CommandData { get; set; }

        /// <summary>
        /// All three members start empty rather than null, so parsed templates and users can be
        /// appended directly.
        /// </summary>
        public RoleStruct()
        {
            PermissionDictionary = new List<PermissionTemplate>();
            UsersData = new PermissionUsersData();
            CommandData = new List<CommandTemplate>();
        }
    }
    public class PermissionTemplate
    {
        public int RoleId { get; set; }

        public int[] ValidFuncs { get; set; }

        public String RoleDesc { get; set; }

        public PermissionTemplate()
        {
            // An empty array rather than null. The three-argument constructor stores validFuncs as
            // given, so there it can be null.
            ValidFuncs = new int[0];
        }

        public PermissionTemplate(int roleId, int[] validFuncs, String roleDesc)
        {
            this.RoleId = roleId;
            this.ValidFuncs = validFuncs;
            this.RoleDesc = roleDesc;
        }
    }
    public class UserTemplate
    {
        public String Type { get; set; }

        public int Offset { get; set; }

        public int Count { get; set; }

        public UserTemplate(String type, int offset, int count)
        {
            this.Type = type;
            this.Offset = offset;
            this.Count = count;
        }
    }
    /// <summary>
    /// StartAddr, RegNum and RegCount default to 0 and CountPoniter to null. Only UsersPermissions
    /// is created by the constructor.
    /// </summary>
    public class PermissionUsersData
    {
        public int StartAddr { get; set; }
        public int RegNum { get; set; }
        public int RegCount { get; set; }
        public RegisterBase CountPoniter { get; set; }

        public List<UserTemplate> UsersPermissions { get; set; }

        public PermissionUsersData()
        {
            UsersPermissions = new List<UserTemplate>();
        }
    }
    public class CommandTemplate
    {
        public String Type { get; set; }

        public RegisterBase CommadRegister { get; set; }

        public CommandTemplate(String type, RegisterBase commadRegister)
        {
            Type = type;
            CommadRegister = commadRegister;
        }
    }
}
