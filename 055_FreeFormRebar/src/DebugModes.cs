using System;
using System.IO;
using System.Reflection;

namespace FreeFormRebar {
    public class DebugModes {
        /// <summary>
        /// If "TrimExtend" with a 0 is located in the "FreeFormDebugIni.txt" file return false.
        /// Otherwise return true.
        /// </summary>
        /// <returns></returns>
        public static bool isTrimExtendEnabled() {
            return isEnabled("TrimExtend");
        }

        /// <summary>
        /// If "SolidIntersection" with a 0 is located in the "FreeFormDebugIni.txt" file return false.
        /// Otherwise return true.
        /// </summary>
        /// <returns></returns>
        public static bool isSolidIntersectionEnabled() {
            return isEnabled("SolidIntersection");
        }

        /// <summary>
        /// If "Triangulation" with a 0 is located in the "FreeFormDebugIni.txt" file return false.
        /// Otherwise return true.
        /// </summary>
        /// <returns></returns>
        public static bool isTriangulationEnabled() {
            return isEnabled("Triangulation");
        }

        /// <summary>
        /// If "OffsetIntersection" with a 0 is located in the "FreeFormDebugIni.txt" file return false.
        /// Otherwise return true.
        /// </summary>
        /// <returns></returns>
        public static bool isOffsetEnabled() {
            return isEnabled("OffsetIntersection");
        }

        /// <summary>
        /// If "ShouldCloseLoops=1" is located in the "FreeFormDebugIni.txt" file return true.
        /// If the file cannot be found or the value is not in the file return false.
        /// </summary>
        /// <returns></returns>
        public static bool shouldCloseLoops() {
            return isEnabled("ShouldCloseLoops", true);
        }

        /// <summary>
        /// If "showRebars" with a 0 is located in the "FreeFormDebugIni.txt" file return false.
        /// Otherwise return true.
        /// </summary>
        public static bool showRebars() {
            // Passes false, so this flag is on unless a line with the key holds a "0".
            return isEnabled("showRebars", false);
        }

        /// <summary>
        /// If "SameStartEndPointIsolineTolerance" is located in the "FreeFormDebugIni.txt" file return that tolerance.
        /// If the file cannot be found or the value is not in the file return the default tolerance.
        /// </summary>
        /// <returns></returns>
        public static double GetSameStartEndPointIsolineTolerance() {
            bool found = LoadValue("SameStartEndPointIsolineTolerance", out double value);
            if (found) {
                return value;
            }

            return DoubleUtils.GetSameStartEndPointIsolineTolerance();
        }

        /// <summary>
        /// If "ConvexFacesTolerance" is located in the "FreeFormDebugIni.txt" file return the cos of that angle.
        /// If the file cannot be found or the value is not in the file return the cos of 40 degrees.
        /// </summary>
        /// <returns>numeric value equal to cos of the input value in degrees</returns>
        public static double GetConvexFacesTolerance() {
            bool found = LoadValue("ConvexFacesTolerance", out double value);
            if (found) {
                // The file holds an angle in degrees and the cosine is returned, e.g. 60 gives
                // 0.5.
                return Math.Cos(value * Math.PI / 180);
            }

            return DoubleUtils.Cos40Degree();
        }

        public static double GetCoplanarityTolerance() {
            bool found = LoadValue("CoplanarityTolerance", out double value);
            if (found) {
                return Math.Cos(value * Math.PI / 180);
            }

            return DoubleUtils.Cos40Degree();
        }

        /// <summary>
        /// If "SamplePointsTolerance" is located in the "FreeFormDebugIni.txt" file return that tolerance.
        /// If the file cannot be found or the value is not in the file return the default tolerance.
        /// </summary>
        /// <returns></returns>
        public static double GetSamplePointsTolerance() {
            bool found = LoadValue("SamplePointsTolerance", out double value);
            if (found) {
                return value;
            }

            return DoubleUtils.GetSamplePointsTolerance();
        }

        /// <summary>
        /// If "TesselateSamplePoints" with a 0 is located in the "FreeFormDebugIni.txt" file return false.
        /// Otherwise return true.
        /// </summary>
        /// <returns></returns>
        public static bool TesselateSamplePoints() {
            return isEnabled("TesselateSamplePoints");
        }

        /// <summary>
        /// If "Isolines" is located in the "FreeFormDebugIni.txt" file return that number.
        /// If the file cannot be found or the value is not in the file return the default number.
        /// </summary>
        /// <returns></returns>
        public static int GetIsolineNumber() {
            string keyword = "Isolines";
            var found = LoadValue(keyword, out double value);
            if (found) {
                // The cast truncates toward zero, so 7.9 gives 7 and a value that failed to parse
                // gives 0.
                return (int)value;
            }

            return DoubleUtils.GetNumberOfIsolines();
        }

        /// <summary>
        /// If "TangentFacesAngle" is located in the "FreeFormDebugIni.txt" file return that tolerance.
        /// If the file cannot be found or the value is not in the file return the default tolerance.
        /// </summary>
        /// <returns>numeric value</returns>
        public static double GetToleranceBetweenTangentFaces() {
            string keyword = "TangentFacesAngle";
            var found = LoadValue(keyword, out double value);
            if (found) {
                return value;
            }

            return DoubleUtils.GetToleranceBetweenTangentFaces();
        }

        /// <summary>
        /// If "HookPlaneNormalTolerance" is located in the "FreeFormDebugIni.txt" file return that tolerance.
        /// If the file cannot be found or the value is not in the file return the default tolerance.
        /// </summary>
        /// <returns>numeric value</returns>
        public static double GetHookPlaneNormalTolerance() {
            string keyword = "HookPlaneNormalTolerance";
            var found = LoadValue(keyword, out double value);
            if (found) {
                return value;
            }

            return DoubleUtils.GetToleranceBetweenHookPlaneNormals();
        }

        /// <summary>
        /// If "ExtendAngleTol" is located in the "FreeFormDebugIni.txt" file return that angle.
        /// If the file cannot be found or the value is not in the file return the default angle.
        /// </summary>
        /// <returns></returns>
        public static double GetExtendAngleTolerance() {
            string keyword = "ExtendAngleTol";
            var found = LoadValue(keyword, out double value);
            if (found) {
                return value;
            }

            return DoubleUtils.GetExtendAngleLimit();
        }

        /// <summary>
        /// If "MultithreadedMorphedServer=1" is located in the "FreeFormDebugIni.txt" file return true.
        /// If the file cannot be found or the value is not in the file return false.
        /// </summary>
        /// <returns></returns>
        public static bool MultithreadedMorphedServer() {
            string keyword = "MultithreadedMorphedServer";
            return isEnabled(keyword, true);
        }

        /// <summary>
        /// Reports true as soon as a line contains the key, even when the rest fails to parse;
        /// value then stays 0, so a malformed entry yields 0 instead of the default.
        /// </summary>
        public static bool LoadValue(string str, out double value) {
            value = 0;
            try {
                // The file is looked up next to the assembly that called this method, not
                // necessarily this one, and the path is built with a backslash separator.
                string folder = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
                string path = folder + @"\FreeFormDebugIni.txt";
                if (!File.Exists(path)) {
                    return false;
                }

                string[] lines = File.ReadAllLines(path);
                foreach (string line in lines) {
                    // Matching is a case-insensitive substring test, so the first line containing
                    // the key wins, including a longer key that merely contains it.
                    if (line.ToLower().Contains(str.ToLower())) {
                        // The key length is cut from the start of the line, so the key must begin
                        // the line; any "=" left behind makes TryParse fail.
                        string val = line.Substring(str.Length).Trim();
                        double.TryParse(val, out value);
                        return true;
                    }
                }
            } catch {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Reads the flag from the settings file; without the file, or on any read error, the
        /// default is true, or false when onlyIfIsFoundInFile is set.
        /// </summary>
        public static bool isEnabled(string str, bool onlyIfIsFoundInFile = false) {
            try {
                // Find the folder that the add-in is located in
                // to read the settings text file from it
                string folder = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
                string path = folder + @"\FreeFormDebugIni.txt";
                bool exists = File.Exists(path);

                // Without the settings file return the default value
                if (!exists) {
                    return !onlyIfIsFoundInFile;
                }

                string[] lines = File.ReadAllLines(path);
                foreach (string line in lines) {
                    if (line.ToLower().Contains(str.ToLower())) {
                        // Any "0" on the line turns the flag off, so a value such as "10" also
                        // disables it; lines are checked in order and the first decisive one
                        // returns.
                        if (line.ToLower().Contains("0")) {
                            return false;
                        } else {
                            // A "1" only matters for opt-in flags; for default-on flags a non-zero
                            // line keeps the scan going and ends at the default.
                            if (onlyIfIsFoundInFile && line.ToLower().Contains("1")) {
                                return true;
                            }
                        }
                    }
                }
            } catch { }

            return !onlyIfIsFoundInFile;
        }
    }
}
