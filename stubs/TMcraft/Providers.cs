// Stand-in for the robot host's plug-in API, which no registry serves. Written from the call
// sites in WeldNode and TM_WeldNode_v10062; no robot is attached, so the providers only
// keep in memory what they are handed.
using System;
using System.Collections.Generic;

namespace TMcraft
{
    /// <summary>The robot's pose, its end-button events and its free-drive setting.</summary>
    public class RobotStatusProvider
    {
        private readonly float[] currentPose = new float[6];   // no robot moves: it stays where it starts
        private FreeBotInfo freeBot = new FreeBotInfo();

        /// <summary>Raised with the button and its state when a button on the robot's end is pressed or released.</summary>
        public event Action<RobotEventType, object> EndButtonClickEvent;

        /// <summary>Writes the current pose (X, Y, Z, RX, RY, RZ) in the current base into pose.</summary>
        public void GetCurrentPoseByCurrentBase(ref float[] pose)
        {
            if (pose == null || pose.Length < currentPose.Length) pose = new float[currentPose.Length];
            Array.Copy(currentPose, pose, currentPose.Length);
        }

        /// <summary>Sets which axes the arm may be moved along by hand.</summary>
        public void SetFreeBot(FreeBotInfo freeBotInfo)
        {
            freeBot = freeBotInfo;
        }
    }

    /// <summary>The controller's digital outputs.</summary>
    public class IOProvider
    {
        private readonly Dictionary<(IO_TYPE, int, int), bool> outputs = new Dictionary<(IO_TYPE, int, int), bool>();

        public void WriteDigitOutput(IO_TYPE type, int module, int channel, bool value)
        {
            outputs[(type, module, channel)] = value;
        }
    }

    /// <summary>
    /// Project and global variables. A project variable created as NAME is named var_NAME; values
    /// are handed as {name, value} pairs.
    /// </summary>
    public class VariableProvider
    {
        private readonly List<VariableInfo> projectVariables = new List<VariableInfo>();
        private readonly List<VariableInfo> globalVariables = new List<VariableInfo>();

        public void CreateProjectVariable(string name, VariableType type, string value)
        {
            SetValues(projectVariables, new List<string[]> { new string[] { "var_" + name, value } });
        }

        public void ChangeProjectVariableValue(List<string[]> values)
        {
            SetValues(projectVariables, values);
        }

        public void ChangeGlobalVariableValue(List<string[]> values)
        {
            SetValues(globalVariables, values);
        }

        public void GetProjectVariableList(ref List<VariableInfo> variables)
        {
            variables = Copy(projectVariables);
        }

        public void GetGlobalVariableList(ref List<VariableInfo> variables)
        {
            variables = Copy(globalVariables);
        }

        private static void SetValues(List<VariableInfo> variables, List<string[]> values)
        {
            foreach (string[] pair in values)
            {
                VariableInfo variable = variables.Find(x => x.Name == pair[0]);
                if (variable == null)
                {
                    variable = new VariableInfo { Name = pair[0] };
                    variables.Add(variable);
                }
                variable.value = pair[1];
            }
        }

        private static List<VariableInfo> Copy(List<VariableInfo> variables)
        {
            return variables.ConvertAll(x => new VariableInfo { Name = x.Name, value = x.value });
        }
    }

    /// <summary>Text the node stores with the project, by key.</summary>
    public class DataStorageProvider
    {
        private readonly Dictionary<string, string> data = new Dictionary<string, string>();

        /// <summary>Reads what was saved under key; empty when nothing was.</summary>
        public void GetData(string key, ref string value)
        {
            value = data.TryGetValue(key, out string stored) ? stored : "";
        }

        public void SaveData(string key, string value)
        {
            data[key] = value;
        }
    }

    /// <summary>Jogging of the arm.</summary>
    public class RobotJogProvider
    {
        /// <summary>
        /// Starts moving the arm toward point (X, Y, Z, RX, RY, RZ in the current base) until it
        /// is there or StopJog is called; with no robot attached nothing moves.
        /// </summary>
        public void JogToPoint(float[] point)
        {
        }

        /// <summary>Stops a jog; with no robot attached none is running.</summary>
        public void StopJog()
        {
        }
    }
}
