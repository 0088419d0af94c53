using UnityEngine;
using System;
using System.Collections.Generic;

// 명령 큐.
// - 응답하게 하려면 IDebugPrompt를 상속받아 등록해야 한다.
public static class DebugPrompt {

	/// <summary>
	/// Clear empties this list, dropping every registered handler.
	/// </summary>
	private static List<IDebugPrompt>	commands = new List<IDebugPrompt>();

	// 제거한다... - 주의) 이걸하면 Prompt 명령 등록을 다시 해줘야함.
	public static void Clear() {
		commands = new List<IDebugPrompt>();
	}

	// 등록한다. - 먼저 등록한 것이 먼저 응답한다.
	internal static void Regist( IDebugPrompt prompt ) {
		commands.Add( prompt );
	}

	// 에코
	public static void Echo( string echo ) {

	}

	// 명령어를 입력받는다.
	// - "command arg1 arg2..." 형식으로 들어온다.
	// - 명령을 처리한 결과를 반환, 처리한 명령이 없으면 null을 반환
	public static object Enter( string enter ) {

		// The first handler returning non-null wins, so registration order decides precedence.
		foreach( IDebugPrompt command in commands ) {
			object o = command.Command( enter );
			if( o != null ) return o;
		}
		return null;
	}

	// 명령어 파서
	public class Parser {
		
		// 생성자.
		public Parser( string console ) : this( console, false ) {
		}
		public Parser( string console, bool casesensive ) {
			// Input is lowercased by default, so keys passed to Find and Get* must be lowercase to
			// match.
			if( casesensive == false ) console = console.ToLower();
			command = console;
			// Spaces and tabs split tokens and runs of them are dropped: "set  fps\t30" gives
			// ["set","fps","30"].
			commands = console.Split ( new string[] {" ", "\t"}, StringSplitOptions.RemoveEmptyEntries );
		}

		// 명령어 전체 문자
		public string		command { get; private set; }

		public string[]		commands { get; private set; }		// 명령어 파싱 배열

		// 명령어 배열이 비어있으면 true
		public bool empty { get { return commands == null || commands.Length == 0; } }

		// 주어진 문자와 일치하는 위치를 찾는다. 없으면 -1 떙겨준다.
		private int Seek( string cmd ) {

			if( commands != null && commands.Length > 0 ) {
				for( int i=0; i<commands.Length; i++ ) {
					if( commands[i] == cmd ) return i;
				}
			}
			return -1;
		}

		// cmd 명령어가 있는가?
		public bool Find( string cmd ) {
			return Seek( cmd ) >= 0;
		}

		// cmd 명령어가 indx를 가지고 있는가?
		public bool Find( string cmd, int index ) {
			// True only when the first occurrence of cmd is at that index.
			return Seek( cmd ) == index;
		}

		// cmd 명령어가 있으면 뒤의 값(숫자)를 가져온다.
		// - 앞에서 부터 처리함.
		public bool GetInt( string cmd, ref int ret ) {

			int loc = Seek( cmd );													// 지정된 명령 항목을 찾는다.
			// Only the token right after the first match is read. On failure ret is left
			// untouched, so the caller's default survives.
			if( loc >= 0 && commands.Length > loc+1 && commands[loc+1].IsInt() ) {	// 뒤에 숫자값이 있다면
				ret = commands[loc+1].ToInt();										// 가져오고 true
				return true;														// 반환
			}
			return false;															// 숫자값을 가져오지 못했다면 false 반환.
		}

		public bool GetFloat( string cmd, ref float ret ) {

			int loc = Seek( cmd );															// 지정된 명령 항목을 찾는다.
			if( loc >= 0 && commands.Length > loc+1 && commands[loc+1].IsFloat() ) {		// 뒤에 숫자값이 있다면
				ret = commands[loc+1].ToFloat();											// 가져오고 true
				return true;																// 반환
			}
			return false;																	// 숫자값을 가져오지 못했다면 false 반환.
		}

		public bool GetString( string cmd, ref string ret ) {

			int loc = Seek( cmd );															// 지정된 명령 항목을 찾는다.
			if( loc >= 0 && commands.Length > loc+1 ) {										// 뒤에 값이 있다면
				ret = commands[loc+1];														// 가져오고 true
				return true;																// 반환
			}
			return false;																	// 값을 가져오지 못했다면 false 반환.
		}
	}
}
