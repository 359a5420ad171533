/*
 * Writes a fixed plain-text reference of the script commands to the file at a given path. A single
 * static method opens a writer on that path and emits one command group after another. Each group
 * is a heading line, the entries of that group, then blank lines as a separator. The writer is
 * closed at the end. Every non-blank line starts, after optional spaces, with a semicolon, and the
 * entries keep the command syntax on the left and its description after a second semicolon. All
 * wording and order live in the string literals, so changing the reference means editing them
 * here.
 */
using System;
using System.Linq;
using System.IO;

/// <summary>
/// Holds no fields or instance state; the only member is static, so callers never construct it and
/// repeated calls share nothing.
/// </summary>
public class CScriptSummary
{
	/// <summary>
	/// Takes the full output path; the whole reference is produced in one pass, and calling it
	/// again with the same path rewrites the file from scratch rather than adding to it.
	/// </summary>
	public static void ToFile(string filename)
	{
		// The single-argument StreamWriter constructor creates the file or truncates an existing
		// one. It throws before anything is written if the path is invalid or its directory does
		// not exist.
		StreamWriter details = new StreamWriter(filename);

		// Each section follows the same layout: a heading starting with "; " in capitals, one
		// blank line, the entries, then two blank lines before the next heading.
		details.WriteLine("; INTERACTION RELATED COMMANDS");
		details.WriteLine();
		// Entries are padded so the description's semicolon lands in a fixed column; a new entry
		// needs its command text padded to the same width to stay aligned with its neighbours.
		details.WriteLine("  ; popup info X                ; Open an Information Pop Up widow with the text X (program paused till 'OK' is clicked)");
		details.WriteLine("  ; popup warn X                ; Open an Warning Pop Up");
		// Entries that produce a value name the variable that receives it, here $return with 1 or
		// 0, so scripts know where to read the answer.
		details.WriteLine("  ; popup yes/no X              ; Open an Yes/No Pop Up   : The result is stored in the variable $return (1 or 0)");
		details.WriteLine("  ; popup ok/cancel X           ; Open an Ok/Cancel Pop Up: The result is stored in the variable $return (1 or 0)");
		details.WriteLine();
		details.WriteLine();

		details.WriteLine("; LOOP RELATED COMMANDS");
		details.WriteLine();
		details.WriteLine("  ; repeat X                    ; Repeat a sequence X time");
		// Brackets mark an optional part: the text shows that a condition may be a single value X
		// or a comparison X cond Y.
		details.WriteLine("  ; while X [cond Y]            ; Repeat a sequence till X or (X cond Y) is evaluated as false");
		details.WriteLine("  ; if X [cond Y]               ; Start a sequence if X or (X cond Y) is evaluated as true");
		details.WriteLine("  ; end                         ; End a sequence");
		details.WriteLine("  ; exit                        ; Exit the script");
		details.WriteLine();
		details.WriteLine();


		details.WriteLine("; LOG RELATED COMMANDS");
		details.WriteLine();
		details.WriteLine("  ; file log_001.txt            ; use file log_001.txt as output (implicit 'log start')");
		// A continuation line has no command text, only spaces up to the description column, so it
		// reads as the second line of the entry above.
		details.WriteLine("                                ;   if already used, the current file is closed and a new one created");
		details.WriteLine("  ; log start                   ; start log");
		details.WriteLine("  ; log stop                    ; stop log");
		details.WriteLine("  ; log time                    ; print timestamp");
		details.WriteLine("  ; echo X                      ; force output to log file (independent from log start/stop)");
		details.WriteLine();
		details.WriteLine();



		details.WriteLine("; RANDOM DATA");
		details.WriteLine();
		// The range is written as [X; Y[, meaning X is included and Y is not.
		details.WriteLine("  ; random range X Y            ; Set the variable $random with a value from the range [X; Y[");
		details.WriteLine("  ; random in X Y Z ...         ; Set the variable $random with on of the value provided");
		details.WriteLine();
		details.WriteLine();


		details.WriteLine("; VARIABLES");
		details.WriteLine();
		details.WriteLine("  ; $var = X                    ; Declare a variable, and set it to X (X is an integer)");
		details.WriteLine();
		// The text warns that spaces around operators are required, so the reference shows every
		// binary operator in the spaced form.
		details.WriteLine("  ; $var = X + Y                ; Spaces are a must !!!");
		details.WriteLine("  ; $var = X - Y");
		details.WriteLine("  ; $var = X * Y");
		details.WriteLine("  ; $var = X / Y");
		details.WriteLine("  ; $var = X >> Y");
		details.WriteLine("  ; $var = X << Y");
		details.WriteLine("  ; $var = X & Y");
		details.WriteLine("  ; $var = X | Y");
		details.WriteLine();
		// The text documents strict left-to-right evaluation with no precedence. Per the RES chain
		// below it, X=2, Y=3, Z=4 gives RES(0)=2+3=5, then RES(1)=5*4=20, not 14.
		details.WriteLine("  ; $var = X + Y * Z            ; WARNING: this is equivalent to (X+Y)*Z !!!");
		details.WriteLine("                                ;   In General, a valid syntax is $var = [ARG(i) OPERATOR(i) ARG(i+1)]*");
		details.WriteLine("                                ;   This is will compute RES(0) = ARG(0) OP(0) ARG(1)");
		details.WriteLine("                                ;                        RES(1) = RES(0) OP(1) ARG(2)");
		details.WriteLine("                                ;                     \t RES(2) = RES(1) OP(2) ARG(3)");
		details.WriteLine("                                ;                        RES(3) = ...");
		details.WriteLine();
		details.WriteLine();


		details.WriteLine("; TESTING & CONDITIONS");
		details.WriteLine();
		// Only two operands are described for test, and its result variable ($test) differs from
		// the $return used by the popup and frame commands.
		details.WriteLine("  ; test X == Y                 ; The result is stored in the variable $test (0 or 1)");
		details.WriteLine("  ; test X != Y                 ; The test command only evaluate 2 Arguments");
		details.WriteLine("  ; test X >  Y");
		details.WriteLine("  ; test X >= Y");
		details.WriteLine("  ; test X <= Y");
		details.WriteLine("  ; test X <  Y");
		details.WriteLine("  ; test X && Y");
		details.WriteLine("  ; test X || Y");
		details.WriteLine();
		details.WriteLine();


		details.WriteLine("; TIME RELATED COMMANDS");
		details.WriteLine();
		details.WriteLine("  ; sleep X                     ; Sleep X seconds");
		details.WriteLine("  ; msleep X                    ; sleep X miliseconds");
		details.WriteLine();
		details.WriteLine();





		// Unlike other sections, there is no blank line after this heading. The next line instead
		// carries a note that applies to the whole group: errors set $errno.
		details.WriteLine("; DiSEqC RELATED COMMANDS");
		details.WriteLine("                                ; In case of error, the variable $errno is set");
		details.WriteLine("  ; diseqc XX XX XX XX          ; Send a standard DiSEqC frame (A probing is performed)");
		details.WriteLine("                                ;   The result is stored in the variable $return ");
		details.WriteLine();
		// This entry's arguments are explained on the three continuation lines that follow, one
		// per argument, each aligned under the description column.
		details.WriteLine("  ; frame toggle receive xx xx  ; Send a DiSEqC frame with the provided parameters");
		details.WriteLine("                                ;   toggle : true(13->18V sendFrame 18->13V), false(sendFrame)");
		details.WriteLine("                                ;   receive: 0(DiSEqC 1.0), nb(read nb bytes)");
		details.WriteLine("                                ;   xx xx  : hexadecimal representation of the frame");
		details.WriteLine();
		// Bracketed labels on their own line start a sub-group; the same label is repeated in each
		// following description so an entry stays identifiable if copied alone.
		details.WriteLine("  ; [50494]");
		details.WriteLine("  ; diseqc E0 00 5A 00 00       ; [50494] Power OFF");
		details.WriteLine("  ; diseqc E0 00 5A 01 00       ; [50494] Channel Change");
		details.WriteLine("  ; diseqc E0 00 5C 00 00 56    ; [50494] Power OFF (PIN)");
		details.WriteLine("  ; diseqc E0 00 5C 01 00 9F    ; [50494] Channel Change (PIN)");
		details.WriteLine();
		details.WriteLine("  ; [50607]");
		details.WriteLine("  ; diseqc 7A                   ; [50607] User Band Available       (Set the variable $return)");
		details.WriteLine("  ; diseqc 7B                   ; [50607] User Band pin protected   (Set the variable $return)");
		details.WriteLine("  ; diseqc 7C                   ; [50607] User Band in use          (Set the variable $return)");
		details.WriteLine("  ; diseqc 7D 20                ; [50607] User Band Frequency       (Set the variable $return)");
		details.WriteLine("  ; diseqc 7E 28                ; [50607] User Band Switches        (Set the variable $return)");
		details.WriteLine("  ; diseqc 70 18 00 05          ; [50607] Power OFF");
		details.WriteLine("  ; diseqc 70 00 C8 00          ; [50607] Channel Change");
		details.WriteLine("  ; diseqc 70 08 01 05          ; [50607] Switch ON CW tone a the center");
		details.WriteLine("  ; diseqc 70 28 02 02          ; [50607] Switch ON CW tone a the center + 20MHz");
		details.WriteLine("  ; diseqc 70 18 03 04          ; [50607] Switch ON All the UBs");
		details.WriteLine("  ; diseqc 71 18 00 05 15       ; [50607] Power OFF (PIN)");
		details.WriteLine("  ; diseqc 71 00 C8 00 39       ; [50607] Channel Change (PIN)");
		details.WriteLine("  ; diseqc 71 08 01 05 3b       ; [50607] Switch ON CW tone a the center (PIN)");
		details.WriteLine("  ; diseqc 71 28 02 02 ad       ; [50607] Switch ON CW tone a the center + 20MHz (PIN)");
		details.WriteLine("  ; diseqc 71 18 03 04 e8       ; [50607] Switch ON All the UBs (PIN)");
		details.WriteLine();
		details.WriteLine("  ; [COMMON]");
		details.WriteLine("  ; diseqc 91 04 5A EF          ; Get Temperature               (Set the variable $return)");
		details.WriteLine("  ; diseqc 93 04 01 98          ; Get Channel Power             (Set the variable $return)");
		details.WriteLine("  ; diseqc 94 04 5A F2          ; Get GPADC Value               (Set the variable $return)");
		details.WriteLine("  ; diseqc 95 04 5A F3          ; Get Customer Factory Version-1");
		details.WriteLine("  ; diseqc 96 04 5A F4          ; Get Customer Factory Version-2");
		details.WriteLine("  ; diseqc A0 04 5A FE          ; Get Config Version            (Set the variable $return)");
		details.WriteLine("  ; diseqc AA 07 DE AD BE EF E9 ; Reset Device");
		details.WriteLine("  ; diseqc B0 04 5A 0E          ; Get Software Version          (Set the variable $return)");
		details.WriteLine("  ; diseqc B1 04 5A 0F          ; Get Customer Serial Version-1");
		details.WriteLine("  ; diseqc B2 04 5A 10          ; Get Customer Serial Version-2");
		// Longer frames push the description semicolon past the usual column, so these lines are
		// not aligned with the shorter entries.
		details.WriteLine("  ; diseqc B3 0B 00 9C 00 00 00 03 00 0B 68                     ; Set Customer Serial Version-1");
		details.WriteLine("  ; diseqc B4 0B 00 9C 00 00 00 03 00 0B 69                     ; Set Customer Serial Version-2");
		details.WriteLine("  ; diseqc B5 06 29 CC 01 B1    ; Tune all User Bands");
		details.WriteLine("  ; diseqc BB 04 5A 19          ; Set GPADC Low threshold");
		details.WriteLine("  ; diseqc BC 04 5A 1A          ; Set GPADC High threshold");
		details.WriteLine();
		details.WriteLine("  ; [LORNEREX]");
		details.WriteLine("  ; diseqc 7F 00 00 00 00       ; [Lornerex] Enter Personalisation Area (Write)");
		details.WriteLine("  ; diseqc 7F 01 00 00 00       ; [Lornerex] Enter Personalisation Area (Read)");
		details.WriteLine("  ; diseqc 7F 02 00 00 00       ; [Lornerex] Enter Program Area (Write)");
		details.WriteLine("  ; diseqc 7F 03 00 00 00       ; [Lornerex] Enter Program Area (Read)");
		details.WriteLine("  ; diseqc 7F 04 00 00 00       ; [Lornerex] Enter Personalisation Area (Write RLE)");
		// The frame bytes here are literal example values written as given; nothing in this method
		// builds, checks or sends frames.
		details.WriteLine("  ; diseqc 7F 10 ff ff ff ff ff ff ff ff ff ff ff ff ff ff      ; [Lornerex] Write");
		details.WriteLine("  ; diseqc 7F 11 0F             ; [Lornerex] Read");
		details.WriteLine("  ; diseqc 7F 20 00 10 00       ; [Lornerex] Confirm");
		details.WriteLine("  ; diseqc 97 10 00 00 00 00 00 00 00 00 00 00 00 00 00 A7      ; [Lornerex] Set Customer Factory Version-1");
		details.WriteLine("  ; diseqc 98 10 00 00 00 00 00 00 00 00 00 00 00 00 00 A8      ; [Lornerex] Set Customer Factory Version-2");
		details.WriteLine("  ; diseqc A1 03 A4             ; [Lornerex] Get Temperature     (Set the variable $return)");
		details.WriteLine("  ; diseqc A2 03 A5             ; [Lornerex] Get Output Port     (Set the variable $return)");
		details.WriteLine("  ; diseqc A3 04 00 A7          ; [Lornerex] Reset Default DB");
		details.WriteLine("  ; diseqc BF 04 5A 1D          ; [Lornerex] Get Friendly Name");
		details.WriteLine();
		// A deeper four-space indent marks a multi-step sequence rather than separate commands.
		// The five lines are meant to be read in the order written, ending with the confirm step
		// and its acknowledgement note.
		details.WriteLine("    ; CLEAR A SECTOR");
		details.WriteLine("    ; diseqc 7F 02 00 20 00");
		details.WriteLine("    ; diseqc 7F 10 ff ff ff ff ff ff ff ff ff ff ff ff ff ff");
		details.WriteLine("    ; diseqc 7F 10 ff ff ff ff ff ff ff ff ff ff ff ff ff ff");
		details.WriteLine("    ; diseqc 7F 10 ff ff ff ff fe");
		details.WriteLine("    ; diseqc 7F 20 00 10 00     ; please wait for 0x74 01 as acknowlegment");
		details.WriteLine();
		details.WriteLine("  ; [MAXLINEAR]");
		details.WriteLine("  ; diseqc 92 06 00 00 02 9A    ; [Maxlinear] Set Noise Figure Test Mode");
		details.WriteLine("  ; diseqc A2 55 AA 55 AA A0    ; [Maxlinear] Enter Secret Mode");
		details.WriteLine("  ; diseqc A4 20 00 00 00 00 00 ; [Maxlinear] Config Header");
		// One entry is split over two WriteLine calls because its frame is long. The second line
		// starts with "  ;" and spaces so its bytes line up under the first, and the description
		// goes only on the second line.
		details.WriteLine("  ; diseqc A5 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00");
		details.WriteLine("  ;        00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00      ; [Maxlinear] Config Write");
		details.WriteLine("  ; diseqc A6                   ; [Maxlinear] Config Footer");
		details.WriteLine();
		details.WriteLine();


		details.WriteLine("; PROGRAMMER RELATED COMMANDS");
		details.WriteLine();
		// Several entries in this group report into $pic instead of $return, as stated in their
		// descriptions.
		details.WriteLine("  ; pic firmware                ; The result is stored in the variable $pic");
		details.WriteLine("  ; pic status                  ; PIC status");
		// Five values map, in order, to the five timing names listed in the description, split
		// into two groups of two and three.
		details.WriteLine("  ; pic timings X X X X X       ; DiSEqC1.x T1+T2, T4 then DiSEqC2.0 T1+T2, T4, T6");
		details.WriteLine("  ; pic timings                 ; Read DiSEqC timings");
		details.WriteLine("  ; pic voltage 0               ; Switch to  0V");
		details.WriteLine("  ; pic voltage 13              ; Switch to 13V");
		details.WriteLine("  ; pic voltage 18              ; Switch to 18V");
		details.WriteLine("  ; pic voltages                ; Read voltage (DC In/LNB In/LNB Loop)");
		details.WriteLine("  ; pic powered                 ; The result is stored in the variable $pic (0 or 1)");
		details.WriteLine("  ; pic 22kHz off               ; 22kHz OFF");
		details.WriteLine("  ; pic 22kHz on                ; 22kHz ON");
		details.WriteLine("  ; pic LNB_loop off            ; LNB loop OFF");
		details.WriteLine("  ; pic LNB_loop on             ; LNB loop ON");
		details.WriteLine("  ; pic reset                   ; Reset PIC");
		details.WriteLine();
		details.WriteLine();


		details.WriteLine("; DATABASE RELATED COMMANDS");
		details.WriteLine("                                ; In case of error, the variable $errno is set");
		details.WriteLine("  ; db load                     ; Read the device database");
		// [1|2] means one of the two literal values 1 or 2. With the extra X argument the query
		// narrows from a whole mask to a single entry and yields 0 or 1.
		details.WriteLine("  ; db available [1|2]          ; Query the Unicable I or II availability mask    (set $return)");
		details.WriteLine("  ; db available [1|2] X        ; Query the Unicable I or II availability for UBX (set $return with 0 or 1)");
		details.WriteLine("  ; db frequency [1|2] X        ; Query the Unicable I or II frequency for UBX    (set $return)");
		details.WriteLine("  ; db pin [1|2] X              ; Query the Unicable I or II Pin for UBX          (set $return)");
		details.WriteLine();
		details.WriteLine();
		// Only one blank line separates the previous group's entries from this heading when
		// counted after the two written just before it; the two-blank separator is kept.
		details.WriteLine("; SUB SCRIPT RELATED COMMANDS");
		details.WriteLine();
		details.WriteLine("  ; script X arg0 arg1          ; Execute the script X (with provided arguments)");
		// The continuation line states that the script path is resolved relative to the top-level
		// script rather than the calling sub-script.
		details.WriteLine("                                ;   The PATH is relative to the Top Level Script");
		// The last section ends with a single blank line, since no heading follows it.
		details.WriteLine();

		// Close flushes the writer's buffered text to disk and releases the file handle; without
		// it, the end of the reference could be missing from the file and the file could stay
		// locked.
		details.Close();
	}
}
